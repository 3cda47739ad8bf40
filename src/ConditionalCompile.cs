using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// What differs between platforms. This is the desktop build: keyboard and mouse, no tablet, no
/// PlayStation phone, a fast device.
/// </summary>
public static class ConditionalCompile {
	
	public static bool IS_PLAYSTATION_PHONE = false;
	public static bool IsTablet = false;
	public static DevicePerformance DeviceRange = DevicePerformance.High;
	public const string GuerrillaBobStoreLink = "http://www.studio.example/games/";
	
	/// <summary>
	/// Menus are walked with keys and controllers where there is no touch screen.
	/// </summary>
	public static bool UseButtonNavigation {
		get { return !GConst.IsTouch; }
	}
	
	/// <summary>
	/// Whether the PlayStation phone's game pad is slid out; this build runs on no such phone.
	/// </summary>
	public static bool PSPhoneSlided {
		get { return false; }
	}
	
	public static string DeviceName {
		get { return SystemInfo.deviceName; }
	}
	
	/// <summary>
	/// Compared between online peers to pick the server.
	/// </summary>
	public static int DevicePerformanceRank {
		get { return (int)DeviceRange; }
	}
	
	public static bool IsNetworkReachable {
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}
	
	/// <summary>
	/// The anti-piracy check: the licence service must accept this device. A refusal is kept in
	/// the "R.I.P." pref and shown by the main menu's IntruderAlert.
	/// </summary>
	public static void CheckSecurity() {
		bool licensed = LicenceServer.Check(SystemInfo.deviceUniqueIdentifier);
		PrefsWriter.SetValue("R.I.P.", !licensed);
		if (!licensed) {
			MainMenuView.Instance.IntruderAlert();
		}
	}
	
	/// <summary>
	/// Reads the gameplay input of this platform into the controller: a connected Moga controller
	/// alone, else the keys (Mac: its mapped buttons), touch when no key is used, then iCade on top.
	/// </summary>
	public static void UpdateGamePlayInput(InputController input) {
		if (input.UpdateMogaInput()) {
			return;
		}
		if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
			input.ReadMacKeysInput();
		}
		else if (!input.ReadKeysInput() && GConst.IsTouch) {
			input.ReadTouchInput();
		}
		input.UpdateiCadeInput();
	}
	
	public static void UpdateGamePlayButton(GamePlayButton button) {
		if (GConst.IsTouch) {
			button.UpdateTouch();
		}
		else {
			button.UpdatePC();
		}
	}
	
	/// <summary>
	/// Touch devices play landscape; autoRotate lets them turn between the two sides.
	/// </summary>
	public static void SetScreenOrientation(bool autoRotate) {
		if (GConst.IsTouch) {
			Screen.orientation = autoRotate ? ScreenOrientation.AutoRotation : ScreenOrientation.LandscapeLeft;
		}
	}
	
	/// <summary>
	/// Gives the screen back the system's sleep timeout.
	/// </summary>
	public static void ResetScreenTimeout() {
		Screen.sleepTimeout = -2;
	}
	
	/// <summary>
	/// Watches the phone's slider and calls onOpen or onClose when it moves.
	/// </summary>
	public static IEnumerator CheckForPhoneSlidedStatus(EventHandler onOpen, EventHandler onClose, MonoBehaviour owner) {
		bool slided = PSPhoneSlided;
		while (true) {
			if (PSPhoneSlided != slided) {
				slided = PSPhoneSlided;
				(slided ? onOpen : onClose)(owner, EventArgs.Empty);
			}
			yield return null;
		}
	}
}
