/*
 * Fans Preload and DestroyPool out to each serialized assign table in list order, so one component
 * prepares or releases every table's pools.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalviDor.ElbeTo;

public class EventActionTableDepot : MonoBehaviour
{              
    [SerializeField] private List<EventAssignTableEditor> table;

	public void Preload()
	{
		foreach (EventAssignTableEditor data in this.table) 
		{
			data.Preload();
		}			
	}
		
	public void DestroyPool()
	{
		foreach (EventAssignTableEditor data in this.table) 
		{
			data.DestroyPool();
		}
	}
}
