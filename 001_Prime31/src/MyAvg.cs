/*
 * Keeps a running sum and count for each string id and reports their mean. Lookups scan the list
 * for an exact id match, and unknown ids read as zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyAvg
{
	private List<myAvg>	LAvg = new List<myAvg>();

	protected class myAvg
	{
		public string	id;
		public int count;
		public float sum;
		public myAvg( string s, int i, float f )
		{
			id = s;		count = i;	sum = f;
		}
	};
	
	public float Add( string id, float sum )
	{
		myAvg a = find(id);
		if( a == null ){
			LAvg.Add( new myAvg( id, 1, sum ) );						
		}
		else{
			a.count += 1;
			a.sum += sum;
		}
		// A new id returns the value itself. For example, adding 4 and then 6 to one id returns 4,
		// then (4+6)/2 = 5.
		return (a == null) ? (sum) : a.sum/a.count;
	}
	
	public float GetAvg( string id )
	{
		myAvg a = find(id);
		// An entry exists only after an Add, so its count is at least 1 here and the division is
		// never by zero.
		float val = (a == null) ? (0) : a.sum / a.count;
		return val;
	}
	
	public float GetSum( string id )
	{
		myAvg a = find(id);
		return (a == null) ? (0) : a.sum;
	}
	
	public int GetCount( string id )
	{
		myAvg a = find(id);
		return (a == null) ? (0) : a.count;
	}
	
	
	private myAvg find( string id )
	{
		for( int i = 0; i < LAvg.Count; i ++ ){
			if( id == LAvg[i].id ){
				return LAvg[i];	
			}
		}
		return null;
	}
};
