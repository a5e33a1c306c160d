/*
 * Debug key handler polled every frame: Update calls HandleCheats, which checks a fixed set of
 * keys and, for each one pressed this frame, changes the master time multiplier or sends a named
 * message to an object found by tag. The physics step saved in Awake is the base that the
 * slow-motion key scales and that key 2 restores.
 */
using UnityEngine;

public class CheatsManager : MonoBehaviour {
		
		/// <summary>
		/// Captured once in Awake, so keys 1 and 2 work from the original step rather than the
		/// current one; pressing 1 twice still gives 0.05 times the original, not 0.0025.
		/// </summary>
		protected float prevFixedDeltaTime;
		
		void Awake() {
			prevFixedDeltaTime = Time.fixedDeltaTime;
		}

		void OnLevelStarted_Managers() {
				
		}

		void HandleCheats() {
				// time duration
			
		if (Input.GetKeyDown("1")) { // ralenty
			TimeManager.Instance.MasterSource.TimeMultiplier = 0.05f;
			// Scales the physics step with the time multiplier: a 0.02 s step becomes 0.001 s,
			// keeping physics updates in proportion to slowed game time.
			Time.fixedDeltaTime = prevFixedDeltaTime * 0.05f;

		}
				
		if (Input.GetKeyDown("2")) {
			// Restores normal speed and the physics step saved in Awake.
			TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
			Time.fixedDeltaTime = prevFixedDeltaTime;
		}
				
		if (Input.GetKeyDown("3")) {
			// Unlike keys 1 and 2, this leaves Time.fixedDeltaTime at whatever it currently is.
			TimeManager.Instance.MasterSource.TimeMultiplier = 2.0f;
		}
				
		
		if (Input.GetKeyDown("4")) {
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("OnResetPivot");
		}
					
		if (Input.GetKeyDown("5")) {
			LevelRoot.Instance.BroadcastMessage("OnReset");
		}
				
		if (Input.GetKeyDown("6")) {
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_CameraManager>().SendMessage("OnEndTrickCamera");
			GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerAnimations>().SendMessage("OnBalanceEnd");
		}
				
		if (Input.GetKeyDown("7")) {
		 	GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ObstaclesManager>().ResetObstacles();
		}
		
		if (Input.GetKeyDown(KeyCode.T)) {
			GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>().SendMessage("CheatGamplayBigTime");
		}
				
		if (Input.GetKeyDown(KeyCode.Y)) {
			GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>().SendMessage("CheatGamplayLittleTime");
		}
				
		if (Input.GetKeyDown(KeyCode.M)) {
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("CheatMusicVolumeOff");
		}

		if (Input.GetKeyDown(KeyCode.F)) {
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("OnStopAtmosphericFx");
		}
		
		if (Input.GetKeyDown(KeyCode.G)) {
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("OnPlayAtmosphericFx");
		}
		
		// debug stuff
		if (Input.GetKeyDown(KeyCode.R)) {
			// The second argument is passed as the single parameter of the receiving method.
			GameObject.FindGameObjectWithTag("Interface").SendMessage("GoToRewardCheat", "normal");
		}	

		
		if (Input.GetKeyDown(KeyCode.N)) {
			GameObject.FindGameObjectWithTag("Interface").SendMessage("GoToRewardCheat", "negative");
		}	

		
		if (Input.GetKeyDown(KeyCode.H)) {
			GameObject.FindGameObjectWithTag("Interface").SendMessage("ShowMud", 0.5f);
		}	

		}
				
		void Update () {
			HandleCheats();
		}
}
