// A stand-in for the Unity engine (not Unity itself): the audio device and the Android bridge that
// shows the interstitial ad. No sound is made and no ad is shown: each call is printed.
namespace UnityEngine {
	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public float pitch = 1;
		public void PlayOneShot(AudioClip clip, float volumeScale) { System.Console.WriteLine("sound: " + clip.name); }
	}

	public class AndroidJavaObject {
		protected string className;
		public AndroidJavaObject(string className) { this.className = className; }
		public void Call(string methodName) { System.Console.WriteLine("Android: " + className + "." + methodName + "()"); }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(className + "." + fieldName); }
	}
}
