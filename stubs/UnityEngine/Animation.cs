// Stand-in for the Unity engine: the legacy Animation component (remembers which clip plays).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // The clip now playing: "" for the default clip, null when stopped. Not a Unity member: the host prints it.
        public string playingClip { get; private set; }

        public bool isPlaying
        {
            get { return playingClip != null; }
        }

        public bool Play()
        {
            return Play("");
        }

        public bool Play(string animation)
        {
            playingClip = animation;
            return true;
        }

        public void Stop()
        {
            playingClip = null;
        }

        public bool IsPlaying(string name)
        {
            return playingClip == name;
        }
    }
}
