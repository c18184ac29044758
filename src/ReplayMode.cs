/*
 * A local match that calls FileDecodeReplay once the inherited game start has run.
 */
using UnityEngine;

public class ReplayMode : LocalMode
{
	public ReplayMode () : base()
	{	
	}

	public override void StartGame(bool isNextTurn = true)
	{
		base.StartGame (isNextTurn);

		FileDecodeReplay ();
	}

	public void FileDecodeReplay()
	{
	}
}
