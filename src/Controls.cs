using Rewired;

/// <summary>
/// Reads the controllers through Rewired. Controller numbers are 1-based: controller 1 is Rewired
/// player 0. Buttons answer whether they are held this frame, but for GetAnyButton. Sticks run -1 to 1 with up and right
/// positive; the right trigger reads 0 to 1 and the left trigger 0 to -1, so a pulled left trigger
/// is below -0.05.
/// </summary>
public static class Controls {

	static Rewired.Player GetPlayer(int controller) {
		return ReInput.players.GetPlayer(controller - 1);
	}

	public static bool GetA(int controller) {
		return GetPlayer(controller).GetButton("A");
	}

	public static bool GetB(int controller) {
		return GetPlayer(controller).GetButton("B");
	}

	public static bool GetX(int controller) {
		return GetPlayer(controller).GetButton("X");
	}

	public static bool GetY(int controller) {
		return GetPlayer(controller).GetButton("Y");
	}

	public static bool GetStart(int controller) {
		return GetPlayer(controller).GetButton("Start");
	}

	public static bool GetRShoulder(int controller) {
		return GetPlayer(controller).GetButton("RB");
	}

	/// <summary>
	/// Any button that went down this frame, so a button still held from the menu before (B back to
	/// the title) does not count again.
	/// </summary>
	public static bool GetAnyButton(int controller) {
		Rewired.Player player = GetPlayer(controller);
		return player.GetButtonDown("A") || player.GetButtonDown("B") || player.GetButtonDown("X") || player.GetButtonDown("Y") ||
			player.GetButtonDown("Start") || player.GetButtonDown("Back") || player.GetButtonDown("LB") || player.GetButtonDown("RB");
	}

	public static float GetLSH(int controller) {
		return GetPlayer(controller).GetAxis("LSH");
	}

	public static float GetLSV(int controller) {
		return GetPlayer(controller).GetAxis("LSV");
	}

	public static float GetRSH(int controller) {
		return GetPlayer(controller).GetAxis("RSH");
	}

	public static float GetRSV(int controller) {
		return GetPlayer(controller).GetAxis("RSV");
	}

	public static float GetLTrigger(int controller) {
		return -GetPlayer(controller).GetAxis("LT");
	}

	public static float GetRTrigger(int controller) {
		return GetPlayer(controller).GetAxis("RT");
	}
}
