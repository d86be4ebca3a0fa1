/*
 * Base timer that exposes a fixed interval and tag; here Stop does nothing.
 */
namespace JalroLio;

public class TimerPrinera
{
	protected TimeSpan interval;
	public TimeSpan Interval
	{
		get
		{
			return interval;
		}
	}

	public object Tag;

	public virtual void Stop()
	{

	}
}
