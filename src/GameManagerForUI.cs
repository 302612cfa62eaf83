/*
 * Singleton that sets a 60 frames-per-second target on Start and gives the current wall-clock time
 * in seconds from DateTime ticks.
 */
using UnityEngine;

public class GameManagerForUI : Singleton<GameManagerForUI>
{
    protected override void Initialize()
    {

    }



	void Start ()
	{
        Application.targetFrameRate = 60;
	}

    private void Update()
    {
        CalcFPS();
    }
    private void CalcFPS()
    {
    }

    public double GetTime()
    {
        return (double)System.DateTime.Now.Ticks / (double)System.TimeSpan.TicksPerSecond;
    }
}
