namespace TimeManagerEngine
{
	/// <summary>
	/// Index into AudioManager's clips.
	/// </summary>
	public enum AudioClipId
	{
		music_main_menu
	}
}
