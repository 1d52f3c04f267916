namespace PlatformAbstractionLayer
{
    #region Delegates

    /// <summary>This is the handler signature used to report availability changes of the user.</summary>
    /// <param name="platformAvailable">Specifies if services are now available or not.</param>
    public delegate void PlatformAvailabilityUpdateHandler( bool platformAvailable );

    /// <summary>This is the handler signature used to report the platform disconnect.</summary>
    public delegate void PlatformDisconnectHandler();

    ///<summary>Receive the submitted text sent from the platform gamepad text input.</summary>
    ///<param name="text">The text entered in the gamepad text input UI.</param>
    public delegate void GamepadTextInputSubmitted( string text );


    /// <summary>This is the handler signature used to report when a new sessionID has been created.</summary>
    /// <param name="sessionID">The value of the sessionID</param>
    public delegate void SessionEnteredHandler( string sessionID );

    /// <summary>This is the handler signature used to report when the title is suspended or resumed.</summary>
    /// <param name="suspended">If the game is suspended or not.</param>
    public delegate void OnGameSuspensionEvent( bool suspended );

    /// <summary>
    /// This delegate is called whenever a new DLC becomes available via the MS Store. If you need
    /// as up to date InstalledDLCs list as possible, you can listen to this for a trigger to
    /// refresh the list. (XB1 Only)
    /// </summary>
    public delegate void DLCInstalled();

    /// <summary>
    /// This delegate is called whenever the game overlay is opened or closed. When opened, input
    /// should be handled in such a way that the overlay receives all input. (XB1 Only)
    /// 
    /// This function will be called on a background thread, so you might need to delegate its
    /// behaviour to the main thread.
    /// </summary>
    public delegate void GameOverlayToggledHandler( bool overlayEnabled );

    #endregion
}
