// Plain stand-in for the Unity engine's input, time, log, application and scene calls (the engine
// is not rebuilt): plain state that the host sets and reads each frame.
using System;

namespace UnityEngine
{
    public enum KeyCode { LeftShift }

    public static class Input
    {
        public static Vector2 mouseScrollDelta;
        public static Vector2 mouseMotion;
        public static bool leftShiftHeld;
        public static bool middleButtonHeld;

        public static bool GetKey(KeyCode key) => key == KeyCode.LeftShift && leftShiftHeld;
        public static bool GetMouseButton(int button) => button == 2 && middleButtonHeld;
        public static float GetAxis(string axis) => axis == "Mouse X" ? mouseMotion.x : axis == "Mouse Y" ? mouseMotion.y : 0;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool isPlaying = true;
        public static void Quit() => isPlaying = false;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// The host's scene loader.
        public static Action<string> loader;
        public static void LoadScene(string sceneName) => loader(sceneName);
    }
}

namespace UnityEngine.UI { }
namespace UnityEngine.Events { }
namespace TMPro { }
