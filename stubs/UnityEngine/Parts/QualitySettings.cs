// Stand-in for the engine's QualitySettings and its enums (engine not available here): keeps the settings it is given; nothing is drawn.
namespace UnityEngine
{
    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2,
    }

    public enum ShadowProjection
    {
        CloseFit = 0,
        StableFit = 1,
    }

    public enum BlendWeights
    {
        OneBone = 1,
        TwoBones = 2,
        FourBones = 4,
    }

    public static class QualitySettings
    {
        static int s_iLevel;

        public static int GetQualityLevel() { return s_iLevel; }
        /// <summary>
        /// Only stores the index; in Unity, setting a level applies that level's preset values to
        /// the other settings, which this stub leaves unchanged.
        /// </summary>
        public static void SetQualityLevel(int index) { s_iLevel = index; }

        public static int pixelLightCount { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int antiAliasing { get; set; }
        public static ShadowProjection shadowProjection { get; set; }
        public static float shadowDistance { get; set; }
        public static int shadowCascades { get; set; }
        public static BlendWeights blendWeights { get; set; }
        public static int vSyncCount { get; set; }
        public static float lodBias { get; set; }
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; }
    }
}
