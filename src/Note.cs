/// <summary>
/// Holds one note's key, start time and duration, all assigned together by SetData.
/// </summary>
public class Note
{
	public string Key { get; private set; }
	public double Time { get; private set; }
	public double Duration { get; private set; }

	public void SetData(string key, double time, double duration)
	{
		Key = key;
		Time = time;
		Duration = duration;
	}
}
