/*
 * Plays the game's music and sounds. The first instance is kept across scenes (a later one
 * removes itself) and is reached through the static instance. Music tracks are indexed as the
 * callers use them: (int)GlobalData.GameMode for a level, 5 the level map, 6 lose, 7 win; one
 * track plays at a time, looping, on its own AudioSource. Each sound method plays its clip once
 * on a second AudioSource, over whatever else is playing.
 */
using UnityEngine;

public class AudioClipManager : MonoBehaviour
{
	public static AudioClipManager instance;

	// 0 CLASSIC, 1 HIT, 2 SAVE, 3 WHEEL, 4 TIMED, 5 level map, 6 lose, 7 win.
	public AudioClip[] musics;

	public AudioClip tapButton;
	public AudioClip clickgeneric;
	public AudioClip fiveMovesLeft;
	public AudioClip ballBounceWall0;
	public AudioClip ballBounceWall1;
	public AudioClip ballBounceWall2;
	public AudioClip bucketEnter0;
	public AudioClip bucketEnter1;
	public AudioClip bucketEnter2;
	public AudioClip bucketbounce0;
	public AudioClip fairyPotion;
	public AudioClip fairyPotionTransform;
	public AudioClip hitModeBreakingShield;
	public AudioClip hitModeChangeShieldColor;
	public AudioClip hitModeHitingShield;
	public AudioClip hitModeMorganaFlying;
	public AudioClip magicGhost;
	public AudioClip swapBubble;
	public AudioClip batbubble;
	public AudioClip blackholeabsorbubble;
	public AudioClip bubblegeneator;
	public AudioClip destroyblackhole;
	public AudioClip destroycloud;
	public AudioClip lighting;
	public AudioClip matchfail0;
	public AudioClip matchsuccess0;
	public AudioClip matchsuccess1;
	public AudioClip matchsuccess2;
	public AudioClip shootbooster;
	public AudioClip shootbubble;
	public AudioClip spawnbosster;
	public AudioClip starwin0;
	public AudioClip starwin1;
	public AudioClip starwin2;
	public AudioClip wheelcreak0;

	private AudioSource musicSource;
	private AudioSource soundSource;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		soundSource = gameObject.AddComponent<AudioSource>();
	}

	// Starts track index from its beginning; an index with no track leaves the music as it is.
	public void PlayMusic(int index)
	{
		if (musics == null || index < 0 || index >= musics.Length)
		{
			return;
		}
		musicSource.clip = musics[index];
		musicSource.Play();
	}

	// Plays the current track again after PauseMusic (an ad was shown).
	public void PlayMusic()
	{
		musicSource.Play();
	}

	public void PauseMusic()
	{
		musicSource.Pause();
	}

	private void playSound(AudioClip clip)
	{
		soundSource.PlayOneShot(clip);
	}

	public void TapButton() { playSound(tapButton); }

	public void _clickgeneric() { playSound(clickgeneric); }

	public void _5moves_left() { playSound(fiveMovesLeft); }

	// Bounce 0, 1, or 2 and more.
	public void _BallBounceWall(int bounce)
	{
		if (bounce == 0)
		{
			playSound(ballBounceWall0);
		}
		else if (bounce == 1)
		{
			playSound(ballBounceWall1);
		}
		else
		{
			playSound(ballBounceWall2);
		}
	}

	// Bucket 0, 1 or 2.
	public void _BucketEnter(int bucket)
	{
		if (bucket == 0)
		{
			playSound(bucketEnter0);
		}
		else if (bucket == 1)
		{
			playSound(bucketEnter1);
		}
		else
		{
			playSound(bucketEnter2);
		}
	}

	public void _bucketbounce0() { playSound(bucketbounce0); }

	public void _FairyPotion() { playSound(fairyPotion); }

	public void _FairyPotionTransform() { playSound(fairyPotionTransform); }

	public void _HitModeBreakingShield() { playSound(hitModeBreakingShield); }

	public void _HitModeChangeShieldColor() { playSound(hitModeChangeShieldColor); }

	public void _HitModeHitingShield() { playSound(hitModeHitingShield); }

	public void _HitModeMorganaFlying() { playSound(hitModeMorganaFlying); }

	public void _Magic_Ghost() { playSound(magicGhost); }

	public void _SwapBubble() { playSound(swapBubble); }

	public void _batbubble() { playSound(batbubble); }

	public void _blackholeabsorbubble() { playSound(blackholeabsorbubble); }

	public void _bubblegeneator() { playSound(bubblegeneator); }

	public void _destroyblackhole() { playSound(destroyblackhole); }

	public void _destroycloud() { playSound(destroycloud); }

	public void _lighting() { playSound(lighting); }

	public void _matchfail0() { playSound(matchfail0); }

	public void _matchsuccess0() { playSound(matchsuccess0); }

	public void _matchsuccess1() { playSound(matchsuccess1); }

	public void _matchsuccess2() { playSound(matchsuccess2); }

	public void _shootbooster() { playSound(shootbooster); }

	public void _shootbubble() { playSound(shootbubble); }

	public void _spawnbosster() { playSound(spawnbosster); }

	public void _starwin0() { playSound(starwin0); }

	public void _starwin1() { playSound(starwin1); }

	public void _starwin2() { playSound(starwin2); }

	public void _wheelcreak0() { playSound(wheelcreak0); }
}
