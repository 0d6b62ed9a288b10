// The creatures' and special bubbles' wiring in the board scene, run after its own builder: the prefabs PrefabManager
// hands out for the modes (Morgana, the ghost, the caged frog, mice and bird) and the creatures (frobble, bat,
// chameleon, dragon and its bullet, the carnivorous plant), by the child names their Awake finds; and the bubble
// sprites that carry a script (the bomb's counter, the ice shell). A creature's bubble is set when the level is laid
// out: its `hook` is left empty here (a script made with new counts as none, as in Unity).
using System;
using Spine.Unity;
using UnityEngine;

public static partial class Scenes
{
    static void GameCreatures()
    {
        var prefabs = UnityEngine.Object.FindObjectOfType<PrefabManager>();
        prefabs.morganaPrefab = StubEngine.Prefab("Morgana", Creature.Morgana);
        prefabs.ghoshPrefab = StubEngine.Prefab("Ghost", Creature.Ghost);
        prefabs.frogPrefab = StubEngine.Prefab("Frog", Creature.Caged<Frog>);
        prefabs.micePrefab = StubEngine.Prefab("Mice", Creature.Caged<Mice>);
        prefabs.birdPrefab = StubEngine.Prefab("Bird", Creature.Caged<Bird>);
        prefabs.frobblePrefab = StubEngine.Prefab("Frobble", Creature.Frobble);
        prefabs.batPrefab = StubEngine.Prefab("Bat", Creature.Bat);
        prefabs.chameleonPrefab = StubEngine.Prefab("Chameleon", Creature.Chameleon);
        prefabs.dragonPrefab = StubEngine.Prefab("Dragon", Creature.Dragon);
        prefabs.dragonBulletPrefab = StubEngine.Prefab("DragonBullet", Creature.Bullet);
        prefabs.carnivousPrefab = StubEngine.Prefab("Carnivorous", Creature.Plant(
            StubEngine.Prefab("Branch1", Creature.Sprite), StubEngine.Prefab("Branch2", Creature.Sprite)));
        // The ice shell is a bubble sprite (the pool's id 24), as is the bomb (23) with its counter.
        prefabs.spritePrefabs[24] = prefabs.icePrefab = StubEngine.Prefab("Ice", Creature.Ice);
        prefabs.spritePrefabs[23] = StubEngine.Prefab("BombBubble", Creature.Bomb);
    }

    static class Creature
    {
        // An enemy on a bubble: its script, no bubble yet.
        static T Enemy<T>(GameObject go) where T : global::Enemy
        {
            var enemy = go.AddComponent<T>();
            enemy.hook = new Bubble();
            enemy.anim = new MAnimation();
            return enemy;
        }

        internal static void Sprite(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
        }

        static GameObject Part(string name, GameObject parent, params Type[] components)
        {
            return Make(name, parent.transform, components);
        }

        static SkeletonAnimation Skeleton(string name, GameObject parent, string animation)
        {
            var skeleton = Part(name, parent, typeof(SkeletonAnimation), typeof(MeshRenderer)).GetComponent<SkeletonAnimation>();
            skeleton.loop = true;
            skeleton.AnimationName = animation;
            return skeleton;
        }

        // Morgana in her shield: its back and spiral (coloured by the shield's colour), herself (Spine), the
        // highlight with its particles.
        internal static void Morgana(GameObject go)
        {
            var morgana = Enemy<global::Morgana>(go);
            Part("Back", go, typeof(SpriteRenderer));
            Part("Spiral", go, typeof(SpriteRenderer));
            morgana.skeletonAnim = Skeleton("Morgana", go, "dung yen");
            morgana.avatar = morgana.skeletonAnim.gameObject;
            GameObject highlight = Part("HitModeHighlight", go, typeof(Animator));
            Part("Particles", highlight, typeof(ParticleSystem));
        }

        // The ghost in the wheel's centre: its avatar plays the eyes, the smoke when it flies off.
        internal static void Ghost(GameObject go)
        {
            var ghost = Enemy<Ghosh>(go);
            ghost.avatar = Part("Avatar", go, typeof(SpriteRenderer), typeof(Animator));
            ghost.cloudSmoke = Part("CloudSmoke", go, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        // A caged animal (frog, mice, bird): its avatar, the light behind it, the frog's shield, and the icon that
        // flies to the goal once it is freed (hidden until then).
        internal static void Caged<T>(GameObject go) where T : global::Enemy
        {
            var animal = Enemy<T>(go);
            animal.avatar = Part("Avatar", go, typeof(SpriteRenderer));
            GameObject light = Part("Light", go, typeof(SpriteRenderer));
            var icon = Part("Icon", go, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            icon.enabled = false;
            if (animal is Frog frog)
            {
                frog._light = light;
                frog.icon = icon;
                frog.shield = Part("FrogShield", go, typeof(SpriteRenderer));
            }
            else if (animal is Mice mice)
            {
                mice._light = light;
                mice.icon = icon;
            }
            else if (animal is Bird bird)
            {
                bird._light = light;
                bird.icon = icon;
            }
        }

        // The frobble: its body (Frobble, with the three eyes in centre, left, right order and the mouth). An eye's
        // controller holds the clip whose length the eye waits for.
        internal static void Frobble(GameObject go)
        {
            GameObject avatar = Enemy<Frobble3eyes>(go).avatar = Part("Avatar", go, typeof(SpriteRenderer), typeof(Animator));
            var body = avatar.AddComponent<global::Frobble>();
            string[] eyes = { "CenterEye", "LeftEye", "RightEye" };
            body.frobbleEyes = new GameObject[eyes.Length];
            for (int i = 0; i < eyes.Length; i++)
            {
                body.frobbleEyes[i] = Part(eyes[i], avatar, typeof(SpriteRenderer), typeof(Animator));
                body.frobbleEyes[i].GetComponent<Animator>().runtimeAnimatorController =
                    new RuntimeAnimatorController(new AnimationClip { name = "FrobbleEyeGeneration" });
            }
            body.frobbleMouth = Part("Mouth", avatar, typeof(SpriteRenderer));
        }

        internal static void Bat(GameObject go)
        {
            var bat = Enemy<global::Bat>(go);
            bat.nextBubbleToHook = new Bubble();
            bat.avatar = Skeleton("Avatar", go, "dung im").gameObject;
        }

        internal static void Chameleon(GameObject go)
        {
            var chameleon = Enemy<global::Chameleon>(go);
            chameleon.skeleton = Skeleton("Avatar", go, "idle");
            chameleon.avatar = chameleon.skeleton.gameObject;
        }

        // The dragon: asleep on its bubble (its avatar), flying, breaking out of its egg, the egg.
        internal static void Dragon(GameObject go)
        {
            var dragon = Enemy<global::Dragon>(go);
            dragon.nextBubbleToHook = new Bubble();
            dragon.avatar = Skeleton("Sleep", go, "animation").gameObject;
            Skeleton("Flying", go, "animation").gameObject.SetActive(false);
            Skeleton("Breaking", go, "animation").gameObject.SetActive(false);
            Part("Egg", go, typeof(SpriteRenderer));
        }

        internal static void Bullet(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<DragonBullet>().effect = Part("Effect", go, typeof(SpriteRenderer));
        }

        // The carnivorous plant on a bubble: root, two leaves, and the branch prefabs it copies six of.
        internal static Action<GameObject> Plant(GameObject branch1, GameObject branch2)
        {
            return go =>
            {
                var plant = Enemy<Carnivous>(go);
                plant.skeleton = Skeleton("Skeleton", go, "animation");
                plant.root = Part("Root", go, typeof(SpriteRenderer));
                plant.leaf = Part("Leaf", go, typeof(SpriteRenderer));
                plant.leaf2 = Part("Leaf2", go, typeof(SpriteRenderer));
                plant.branch1 = branch1;
                plant.branch2 = branch2;
            };
        }

        // The ice shell (a bubble sprite): the shell, and its shine while it forms.
        internal static void Ice(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            var ice = Enemy<global::Ice>(go);
            ice.effect = Part("Effect", go, typeof(SpriteRenderer));
            ice.active = Part("Active", go, typeof(SpriteRenderer));
        }

        // The bomb bubble's sprite with its countdown number.
        internal static void Bomb(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>();
            Part("Effect", go, typeof(SpriteRenderer));
            go.AddComponent<BombCounter>().counter = Part("Counter", go, typeof(TextMesh), typeof(MeshRenderer));
        }
    }
}
