/*
 * Wraps a dispatcher timer that starts as soon as it is created and runs a callback on each tick.
 * It stops for good when the callback returns false or Stop is called.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;


namespace MauiLibrary.Timer;


public class CrossTimer
{
	private IDispatcherTimer _timer;

	private TimeSpan _interval;

	public object Tag;

	public TimeSpan Interval => _interval;

	internal CrossTimer(TimeSpan interval, Func<CrossTimer, bool> action)
	{
		_interval = interval;
		// Without a current application, no timer is created and the callback never runs.
		_timer = Application.Current?.Dispatcher.CreateTimer(); ;
		if (_timer != null)
		{
			_timer.Interval = interval;
			_timer.Tick += delegate
			{
				if (_timer != null && !action(this))
				{
					Stop();
				}
			};
			_timer.Start();
		}
	}

	public static CrossTimer CreateTimerAndStart(TimeSpan interval, Func<CrossTimer, bool> action)
	{
		return new CrossTimer(interval, action);
	}

	public void Stop()
    {
        _timer?.Stop();
        _timer = null;
	}
}
