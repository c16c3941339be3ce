/*
 * LastQ is a queue whose own Enqueue records the newest item in Last, and WheelIndexStopIndex
 * pairs a wheel index with a stop index. Because Enqueue hides the base method, only calls made
 * through a LastQ reference update Last.
 */
using System.Collections.Generic;

public class LastQ<T> : Queue<T>
{
	public T Last { get; private set; }

	public void Enqueue( T item )
	{
		Last = item;
		base.Enqueue( item );
	}
}

// sent for each reel as it stops
public class WheelIndexStopIndex
{
	int wheelIndex = 0;
	int stopIndex = 0;
	/// <summary>
	/// GetStopIndex returns this copy, which InvalidateStopIndex sets to -1 while StopIndex keeps
	/// its value.
	/// </summary>
	int stopIndexModifiable = 0;
	
	public WheelIndexStopIndex(int wheelIndex, int stopIndex)
	{
		this.wheelIndex = wheelIndex;
		this.stopIndex = stopIndex;
		this.stopIndexModifiable = stopIndex;
	}
	
	public int WheelIndex
	{
		get { return wheelIndex; }
		set { wheelIndex = value; }
	}
	
	public int StopIndex
	{
		get { return stopIndex; }
		set { stopIndex = value; }
	}
	
	public int GetStopIndex()
	{
		return stopIndexModifiable;	
	}
	
	public void InvalidateStopIndex()
	{
		stopIndexModifiable = -1;
	}
	
}
