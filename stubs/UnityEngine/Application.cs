// Part of the stand-in for the Unity engine: Application, Screen, SystemInfo and Random.
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// This is always true here, whereas Unity gives false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// This is the entry assembly's name, not the bundle identifier Unity returns, and it is
        /// empty when there is none.
        /// </summary>
        public static string identifier => Assembly.GetEntryAssembly()?.GetName().Name ?? "";
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string language = c.EnglishName.Split(' ')[0];
                return Enum.TryParse(language, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian,
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    // A machine without a graphics device, as Unity reports one when run with no graphics.
    public static class SystemInfo
    {
        public static string deviceModel => RuntimeInformation.RuntimeIdentifier;
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
        public static int maxTextureSize => 0;
        public static bool supports3DTextures => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsGyroscope => false;
        public static bool supportsImageEffects => false;
        public static bool supportsInstancing => false;
        public static bool supportsLocationService => false;
        public static bool supportsRenderTextures => false;
        public static bool supportsRenderToCubemap => false;
        public static bool supportsShadows => false;
        public static bool supportsSparseTextures => false;
        public static bool supportsVibration => false;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
