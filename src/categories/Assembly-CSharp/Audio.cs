/// <summary>
/// Settings for one sound: clip name, volume, pitch and whether it loops.
/// </summary>
public class Audio
{
	public string sound;
	public float volume;
	public float pitch;
	public bool loop;

	public Audio (string sound, float volume, float pitch, bool loop)
	{
		this.sound = sound;
		this.volume = volume;
		this.pitch = pitch;
		this.loop = loop;
	}
}
