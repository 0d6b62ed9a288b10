/*
 * A Unity component that drives the game scene's popups and scene changes, and puts itself in the
 * static state field when it starts. Escape presses go through UpdateBackClick, which acts on the
 * first open popup it finds and otherwise toggles the pause popup. Popup and menu buttons call
 * DoAction with an index, which logs an analytics event for some indices and then restarts the
 * level, moves to the next level or loads the level-select scene. The goal banner, the daily-task
 * banner and the pause popup are animated with DOTween or LeanTween. ShowRateMenu must run before
 * HideRateMenu, because it stores the coroutine that HideRateMenu starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class StateController : MonoBehaviour {

	/// <summary>
	/// Assigned only in Start, so it stays null until this component's first frame.
	/// </summary>
	public static StateController state = null;
	
	public GameObject popupBackEnd;
	public Button pausebtn;
	public GameObject GoalPopups;
	public GameObject[] TargetText;
	public GameObject completed,gameover,rateMenu,morphingConfirm,DailyTaskComplete;
	public CompletePopupController completePopupController;
	public GameOverPopupController gameoverPopupController;
	public MoreHeartPopupController moreHeartPopup;
	public PausePopupController pausePopupController;
	public Text goalText_gamescene;
	public GameObject[] PauseButtonGO;
	public bool IsPopupGoal = false;
	
	// mode key defination
	private const string HIT_MODE_KEY = "Defeat_Morgana";
	private const string CLASSIC_MODE_KEY = "Clear_The_Top";
	private const string SAVE_MODE_KEY = "Save_the_animal";
	private const string WHEEL_MODE_KEY = "Free_The_Ghost";
	// background tween support
	private IEnumerator queuedCorountine;

	void Start () {
		state = this;
		// The pause button starts disabled and stays that way until setInteractable(true) is
		// called.
		state.setInteractable(false);
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			this.UpdateBackClick();
		}
	}

	/// <summary>
	/// Checks run from the topmost popup down, and only the first open one is handled. An open
	/// game-over popup maps to DoAction(4), which goes home, and an open level-complete popup maps
	/// to DoAction(3), which goes to the next level.
	/// </summary>
	public void UpdateBackClick() {
		if(rateMenu.activeSelf){ // update ratemenu
			HideRateMenu();
		}else if(gameover.activeSelf){ // update gameover
			DoAction(4);
		}else if(completed.activeSelf){ // update completed
			DoAction(3);
		}else if(QuitLevelPopupController.instance != null
                  && QuitLevelPopupController.instance.gameObject.activeSelf){
            QuitLevelPopupController.instance.CloseQuitLevelPopup();
        }else if(pausePopupController.gameObject.activeSelf){
			pausePopupController.closePopup();
		}else if(CartController.cartcontroller.bg.activeSelf){
			CartController.cartcontroller.BackPress();
		}else{// update normal check either pause screen activated or not
			PauseOn();
		}
	}

	/// <summary>
	/// The 1.4 s wait includes the 0.4 s slide down to y -55, so the banner rests for about 1 s,
	/// then slides up to y 150 and is turned off once that 0.4 s tween ends.
	/// </summary>
	IEnumerator WaitToShowPopupDailyTaskComplete(){
		DailyTaskComplete.SetActive(true);
		DailyTaskComplete.GetComponent<RectTransform>().DOAnchorPosY(-55.0f,0.4f);
		
		yield return new WaitForSeconds(1.4f);
		DailyTaskComplete.GetComponent<RectTransform>().DOAnchorPosY(150.0f,0.4f);

		yield return new WaitForSeconds(0.4f);
		DailyTaskComplete.SetActive(false);
	}

	public void setInteractable(bool status){
		pausebtn.interactable = status;
	}

	public void PauseButton()
	{
		// Only PLAYING becomes PAUSE, and other states are left as they are. This method changes
		// the state but does not open the pause popup.
		if (GameManager.m_instance.state == GameManager.GAMESTATE.PLAYING) {
			GameManager.m_instance.state = GameManager.GAMESTATE.PAUSE;
		}
	}

	/// <summary>
	/// Index meaning: 0 next level with an event, 1 replay with an event, 2 home, 3 next level, 4
	/// home. Any other index does nothing. Exceptions are logged and swallowed, so a failing
	/// analytics call also skips the navigation.
	/// </summary>
	public void DoAction( int index)
	{
		try{
			string cLevel = GlobalData.GetCurrentLevel2();
			if(index == 0)
			{
				string[] keys = {"level","action"};
				string[] values = {cLevel, "none"};
				PelneVia.pelneVia.SendEventWithMoreParam("game_complete_next",keys,values);
			}else if(index == 1)
			{
				string[] keys = {"level","action"};
				string[] values = {GlobalData.GetCurrentLevel2(), "none"};
				PelneVia.pelneVia.SendEventWithMoreParam("game_over_replay",keys,values);
			}

			if(index == 1){ // btnReplay on lose screen
				int heartFunction = PlayerPrefUtils.getHeartFunction();
				// With no lives left and a heart function above 0, the heart popup opens instead
				// of a restart. With a heart function of 0, the level restarts even without lives.
				if(!LivesManager.instance.CanPlay() && heartFunction>0){ // has heart function
					moreHeartPopup.OpenMoreHeartPopup();
					return;
				}
				if(LevelSelectController.needUpdateMoveSquirrelIcon){
					LevelSelectController.replayOnUnlockedNewLevel = true;
				}
			}
			
			if (index == 0 || index == 3) 
			{
				NextLevel();
				
			} 
			else if (index == 1) 
			{
				RestartButton();
			}
			else if (index == 2 || index == 4) 
			{
				GoToHomeScene();
				
			}
		}catch(System.Exception e){
			Debug.LogException(e);
		}
	}

	public void RestartButton()
	{
		// Saves the bubble counter before the scene is reloaded, while the instance still exists.
		if (InGameQuestCounter.instance != null) InGameQuestCounter.instance.SaveBubbleCounter ();
		LoadingSceneController.AsyncLoadScene("GameScene",true);
	}

	public void MapButton()
	{
		LoadingSceneController.AsyncLoadScene("LevelSelect",false);
	}

	public void NextLevel(bool ignoreMap = false){
		string currentLevelStr = GlobalData.GetCurrentLevel ().ToString () ;

		// && binds tighter than ||, so ignoreMap true skips the PelneVia check. For example, at
		// level 5 a true check sets level 6 and reloads GameScene. Otherwise the play dialog is
		// queued for level 6 and LevelSelect loads, with the current level still 5.
		if (PelneVia.pelneVia != null && PelneVia.pelneVia.isContinute2NextLevel (currentLevelStr)||ignoreMap) {
			GlobalData.SetCurrentLevel (GlobalData.GetCurrentLevel () + 1);
			Continute2NextLevel ();
		} else {
			LevelSelectController.ShowPlayDialog(GlobalData.GetCurrentLevel()+1);
			GoToHomeScene ();
		}
	}

	public void Continute2NextLevel()
	{
		if (InGameQuestCounter.instance != null) {
			InGameQuestCounter.instance.SaveBubbleCounter ();
		}
		// Pair setup values are reset before GameScene reloads. RestartButton does not reset them.
		BranchPairSetup.ResetAllValue ();
		LoadingSceneController.AsyncLoadScene("GameScene",true);
	}

	public void GoToHomeScene()
	{
		if (InGameQuestCounter.instance != null) {
			InGameQuestCounter.instance.SaveBubbleCounter ();
		}
		// Reset all value for pairSetup
		BranchPairSetup.ResetAllValue();
		LoadingSceneController.AsyncLoadScene("LevelSelect",true);
	}
	/// <summary>
	/// Performs the same steps as GoToHomeScene.
	/// </summary>
	public void GoToMapFromSetting(){
		if (InGameQuestCounter.instance != null) {
			InGameQuestCounter.instance.SaveBubbleCounter ();
		}
		BranchPairSetup.ResetAllValue();
		LoadingSceneController.AsyncLoadScene("LevelSelect",true);
	}

	public void PauseOn() {
		// While a gift is being collected, pause is ignored altogether.
		if(GameManager.getInstance().isGettingGift){
			return ;
		}
		// Opens the popup only when it is closed and play is running, and first cancels an active
		// morphing wand. It closes the popup only when it is open and the game is paused. Any
		// other combination does nothing.
		if ( !pausePopupController.gameObject.activeSelf &&
             GameManager.getInstance().state == GameManager.GAMESTATE.PLAYING ) { 
			
			// if is using morphing => back
			if(BubbleBoard.m_instatance.IsUsingMorphingWand)
				this.ConfirmMorphingWand(false);
			pausePopupController.showPopup ();
		}else if( pausePopupController.gameObject.activeSelf 
         && GameManager.m_instance.state == GameManager.GAMESTATE.PAUSE){
			
			pausePopupController.closePopup ();
		}
	}

	public void GoalAnim()
	{
		// TargetText slots: 0 classic, 1 wheel, 2 save, 3 hit. Any other mode shows no text, but
		// the popup still animates.
		if (BubbleBoard.m_instatance.dmap.mode == GlobalData.GameMode.SAVE)  
			TargetText [2].SetActive(true);
		else if (BubbleBoard.m_instatance.dmap.mode == GlobalData.GameMode.CLASSIC) {
			TargetText [0].SetActive (true);
		} else if (BubbleBoard.m_instatance.dmap.mode == GlobalData.GameMode.HIT) {
			TargetText [3].SetActive (true);
		} else if (BubbleBoard.m_instatance.dmap.mode == GlobalData.GameMode.WHEEL) {
			TargetText [1].SetActive (true);
		}
		StartCoroutine (FreeTheGhost ());
	}

	IEnumerator FreeTheGhost()
	{
		GoalPopups.SetActive (true);
		// Starting from zero scale makes the 0.4 s ease-out-back tween grow the popup from
		// nothing. The 1.5 s wait includes that tween.
		GoalPopups.transform.localScale = Vector3.zero;
		LeanTween.scale (GoalPopups, Vector3.one, 0.4f).setEase (LeanTweenType.easeOutBack);
		yield return new WaitForSeconds (1.5f);
		LeanTween.scale (GoalPopups, Vector3.zero, 0.4f).setEase (LeanTweenType.easeInBack);

		yield return new WaitForSeconds (0.4f);
		GoalPopups.SetActive (false);
	}

	public void removeGoalPopup()
	{
		// Destroys the object rather than hiding it, so GoalPopups cannot be shown again in this
		// scene.
		Destroy (GoalPopups); 
	}

	public void ShowRate (){
		string url = string.Empty;
		url = PelneVia.pelneVia.rewardInfo.rate_reward.url;
		
		// An empty link only logs a message. The event and the Rated flag are recorded either way.
		if (!url.Equals(string.Empty)){
			Application.OpenURL(url);
		}else{
			Debug.Log("No rate link available!");
		}
		PelneVia.pelneVia.SendEvent("Gameplay_Rating","Rating","Click");
		PlayerPrefs.SetInt("Rated",1);
		GameManager.getInstance().isRated = true;
    }
	
	public void ShowRateMenu(IEnumerator onHideCoroutine)
	{
		// The coroutine is kept until HideRateMenu starts it. HideRateMenu does not turn
		// popupBackEnd off.
		queuedCorountine = onHideCoroutine;
		
		rateMenu.SetActive (true);
		popupBackEnd.SetActive (true);
	}
	public void HideRateMenu()
	{
		rateMenu.SetActive (false);
		
		StartCoroutine (queuedCorountine);
    }
	/* Morphing Wand Manipulation
     */
	/************************/
	public void OpenMorphingConfirm(bool active)
	{
		morphingConfirm.SetActive(active);
	}

	public void ConfirmMorphingWand(bool active)
	{
        // Closes the confirm popup before passing the choice to the board. PauseOn passes false
        // here.
        this.OpenMorphingConfirm(false);
		BubbleBoard.getInstance().ConfirmMorphingWand(active);
	}
	/************************/

	public void OffPopupGoal()
	{
		IsPopupGoal = true;
		// Only slot 3 is tweened. The slot and popupBackEnd are turned off when the shrink
		// finishes.
		LeanTween.scale (TargetText [3], Vector3.zero, 0.4f).setEase (LeanTweenType.easeInBack).setOnComplete(()=>{
			TargetText[3].SetActive(false);
			popupBackEnd.SetActive(false);
		});
	}

	IEnumerator _OffPopupGoal()
	{
		// Turns off slots 0 to 2, and slot 3 is left untouched.
		for (int a = 0; a <= 2; a++) {
			if (TargetText [a].activeSelf == true) 
			{
				TargetText [a].SetActive (false);			
			}
		}	
		popupBackEnd.SetActive (false);
		yield return null;
	}

	/********************/

	public IEnumerator tweenTo(GameObject obj,  Vector3 destination, float duration, Vector3 manipulate = default(Vector3), IEnumerator nextAction = null, float delayTime = 0){
        if (delayTime > 0)
            yield return new WaitForSeconds(delayTime);
        float timeThrough = 0;
        Vector3 initialPosition = obj.transform.localPosition;
        // Stops once within 0.05 of the destination or once duration has passed, whichever comes
        // first.
        while (Vector3.Distance(obj.transform.localPosition, destination) >= 0.05 && timeThrough < duration){
			timeThrough += Time.deltaTime;
            Vector3 target = Vector3.Lerp(initialPosition, destination, timeThrough / duration);
            // Lerp clamps its t, and PingPong rises from 0 to duration/2 and back. With duration
            // 1, the offset is 0.25·manipulate at 0.25 s, peaks at 0.5·manipulate at 0.5 s and
            // returns to zero at 1 s.
            Vector3 manip = Vector3.Lerp(Vector3.zero, manipulate, Mathf.PingPong(timeThrough, duration/2)); // duration/2 => pingPoing 2 times
            obj.transform.localPosition = target + manip;
            yield return null;
        }
        // Snaps to the exact destination, because the loop can stop up to 0.05 short.
        obj.transform.localPosition = destination;
    }
}
