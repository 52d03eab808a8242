// The start: what Unity does for the game. It keeps the services' object, builds each scene's
// objects when the scene loads, and carries out the typed commands.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using TimeManagerEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Game
    {
        private static readonly string[] s_notHeld = { "Comics01", "Comics06", "Game_temp" };

        // Builds the object kept across scenes, then loads the first scene on the next frame.
        public static void Start(string scene)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            Scenes.BuildServices();
            SceneManager.LoadScene(scene);
            Frames.Run(1);
        }

        public static string Execute(string line)
        {
            string[] words = line.TrimStart().Split(new[] { ' ' }, 3);
            if (words[0].Length == 0)
            {
                return string.Empty;
            }
            switch (words[0])
            {
                case "frames":
                    Frames.Run(int.Parse(words[1]));
                    return string.Empty;
                case "click":
                    tk2dUIItem item = Find<tk2dUIItem>(words[1]);
                    if (item == null) return "No active button " + words[1] + "\n";
                    item.SimulateClick();
                    return string.Empty;
                case "type":
                    tk2dUITextInput input = Find<tk2dUITextInput>(words[1]);
                    if (input == null) return "No active text input " + words[1] + "\n";
                    input.Text = words.Length > 2 ? words[2] : string.Empty;
                    return string.Empty;
                case "set":
                    FieldInfo field = typeof(ProjectSettings).GetField(words[1]);
                    if (field == null) return "No setting " + words[1] + "\n";
                    field.SetValue(ProjectSettings.I, Convert.ChangeType(words[2], field.FieldType));
                    return string.Empty;
                case "show":
                    return Show();
                default:
                    return "Commands: frames N, click NAME, type NAME TEXT, set FIELD VALUE, show\n";
            }
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Console.WriteLine("Scene " + scene.name);
            switch (scene.name)
            {
                case "MainMenu": Scenes.BuildMainMenu(); break;
                case "Loader": Scenes.BuildLoader(); break;
                case "MetaMap": Scenes.BuildMetaMap(); break;
                default:
                    Console.WriteLine(s_notHeld.Contains(scene.name)
                        ? "Scene " + scene.name + " is not part of this program."
                        : "Unknown scene " + scene.name + ".");
                    break;
            }
        }

        private static T Find<T>(string name) where T : Component
        {
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        }

        // The active objects of the scene, each with what it shows.
        private static string Show()
        {
            var text = new StringBuilder("Scene " + SceneManager.GetActiveScene().name + "\n");
            foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
            {
                Show(root, 0, text);
            }
            return text.ToString();
        }

        private static void Show(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            var line = new StringBuilder(new string(' ', depth * 2) + t.name);
            foreach (Component c in t.GetComponents<Component>())
            {
                if (c is wqWindowCustomClip) line.Append(" [window]");
                if (c is tk2dTextMesh mesh) line.Append(" \"" + mesh.text + "\"");
                if (c is tk2dBaseSprite sprite && sprite.Collection != null) line.Append(" sprite=" + sprite.CurrentSprite.name);
                if (c is tk2dSpriteButton button) line.Append(" " + button.ButtonState);
                if (c is Animation anim && anim.isPlaying) line.Append(" playing=" + anim.playingClip);
                if (c is AudioSource audio && audio.isPlaying) line.Append(" music=" + audio.clip.name);
                if (c is Renderer r && !r.enabled) line.Append(" hidden");
            }
            text.Append(line).Append('\n');
            for (int i = 0; i < t.childCount; i++)
            {
                Show(t.GetChild(i), depth + 1, text);
            }
        }
    }
}
