/*
 * Measures whole seconds since construction, truncated, based on local DateTime.Now.
 */
using System;

public class StartTimer
{
    private DateTime startTime;
    public int Seconds { get { return (int)(DateTime.Now - startTime).TotalSeconds; } }

    public StartTimer()
    {
        startTime = DateTime.Now;
    }
}
