/*
 * Opens an external store or publisher page in the system handler, choosing the page by the
 * Platform field when OpenStore is called.
 */
using UnityEngine;

public class MoreGamesButton : MonoBehaviour {

	/// <summary>
	/// OpenStore reads this on every call, so changing it at runtime affects the next call.
	/// </summary>
	public Platforms Platform;
	public enum Platforms{
		GooglePlay,
		Amazon,
		iTunes,
		WebPlayer,
		WindowsPhone,
	}

	public void OpenStore(){
		// With no default branch, a Platform value outside the five listed members opens nothing.
		switch (Platform) {
		case Platforms.Amazon:
			Application.OpenURL("amzn://apps/android?s=SamplePublisher");
			break;
		case Platforms.GooglePlay:
			Application.OpenURL("https://play.google.com/store/apps/developer?id=SamplePublisher");
			break;
		case Platforms.iTunes:
			Application.OpenURL("https://itunes.apple.com/us/artist/samplepublisher/id000000000");
			break;
		case Platforms.WebPlayer:
			Application.OpenURL("http://www.samplepublisher.example/tag/unity");
			break;
		case Platforms.WindowsPhone:
			Application.OpenURL("http://www.windowsphone.com/en-GB/store/publishers?publisherId=SamplePublisher");
			break;
		}
	}
}
