/*
 * A serializable record of integer result fields plus a five-slot orb colour count array.
 */
using UnityEngine;

/* 一番良い結果のデータ */
[System.Serializable]
public class pickedData
{
	public int multi;
	public int stageScore;
	public int move;
	public int value;
	public int gear;
	public int coin;
	public int takeover;
	public int special;	
	public int[] orbsColorCounts = new int[5];
}
