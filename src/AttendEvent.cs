/*
 * Builds one attendance-event record from a SimpleJSON node by copying seven keys straight into
 * public fields, with no checks or derived values.
 */
using System;
using SimpleJSON;

public class AttendEvent {
	public byte attend_type;
	public int order;
	public byte reward_type;
	public int oven_id;
	public int value;
	public DateTime start_date;
	public DateTime end_date;

	public AttendEvent( JSONNode node ) {
		attend_type		= node["attend_type"].Asbyte;
		order			= node["order"].AsInt;
		reward_type		= node["reward_type"].Asbyte;
		oven_id			= node["oven_id"].AsInt;
		value			= node["value"].AsInt;
		start_date		= node["start_date"].AsDateTime;
		end_date		= node["end_date"].AsDateTime;
	}
}
