namespace PlatformAbstractionLayer
{
    public enum PALPlatform
    {
        Editor,
        PS5,
        XB1,
        Steam
    }

    public static class PALSettings
    {
        /// <summary>
        /// The platform is fixed by the build target's scripting symbols, the editor first.
        /// </summary>
        public static PALPlatform GetCurrentPlatform()
        {
#if UNITY_EDITOR
            return PALPlatform.Editor;
#elif UNITY_PS5
            return PALPlatform.PS5;
#elif UNITY_XBOXONE || UNITY_GAMECORE
            return PALPlatform.XB1;
#else
            return PALPlatform.Steam;
#endif
        }
    }
}
