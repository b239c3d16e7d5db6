using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//  Description:
//  One rotary on the map. Registers with RotaryHandler once the save is read, shows its vehicles on the
//  vehicle points and takes the vehicles that arrive with time. An emptied rotary holds a pick-up reward
//  (RotaryRewards), placed when the rotary registers or when its last vehicle is tapped away.
//

public class TrafficRotary : RotaryBase {
	public int rotaryId;
	public GameObject vehiclePoints; //  Each child is the place of one vehicle, filled from the first
	public GameObject vehiclePrefab;
	public float checkSeconds = 60f; //  How often the map looks whether new vehicles arrived

	readonly List<GameObject> vehicles = new List<GameObject>();

	IEnumerator Start() {
		while (RotaryHandler.I == null || RotaryHandler.I.RotaryValuesLoaded == false) yield return null;
		RotaryHandler.I.TryAddTrafficRotary(this);
		//  One frame so that every rotary of the map is registered before vehicles are handed out
		yield return null;
		while (true) {
			FillRotarys();
			yield return new WaitForSeconds(checkSeconds);
		}
	}

	//  Hands the vehicles that arrived since the last visit to the rotaries in id order, each up to the maximum.
	//  Reading NumberOfVehicles restarts the timer, so only the first rotary to look gets them.
	static void FillRotarys() {
		RotaryHandler tHandler = RotaryHandler.I;
		int tArrived = tHandler.NumberOfVehicles;
		bool tPlaced = false;
		for (int iRotary = 0; iRotary < tHandler.NumberOfRotarys && tArrived > 0; iRotary++) {
			TrafficRotary tRotary;
			int tCount;
			if (tHandler.TryGetTrafficRotary(iRotary, out tRotary) && tHandler.TryGetVehicleCount(iRotary, out tCount)) {
				int tAdd = Mathf.Min(tHandler.numberOfVehicles - tCount, tArrived);
				if (tHandler.TryAddVehicles(iRotary, tAdd)) {
					tRotary.TryPlaceVehicles(tAdd);
					tArrived -= tAdd;
					tPlaced = true;
				}
			}
		}

		if (tPlaced && TutorialManager.I != null) TutorialManager.I.SendCaravanTutorialEvent();
	}

	//  Puts up to argCount vehicles on the free vehicle points
	public bool TryPlaceVehicles(int argCount) {
		int tPlaced = 0;
		if (vehiclePoints != null && vehiclePrefab != null) {
			Transform tPoints = vehiclePoints.transform;
			for (int iPoint = 0; iPoint < tPoints.childCount && tPlaced < argCount; iPoint++) {
				Transform tPoint = tPoints.GetChild(iPoint);
				if (tPoint.childCount > 0) continue;
				GameObject tVehicle = Instantiate(vehiclePrefab, tPoint, false);
				tVehicle.SetActive(true);
				Button tButton = tVehicle.GetComponent<Button>();
				if (tButton != null) tButton.onClick.AddListener(() => TapVehicle(tVehicle));
				vehicles.Add(tVehicle);
				tPlaced++;
			}
		}

		RotaryHandler.SpawnedVehicleCount += tPlaced;
		return tPlaced > 0;
	}

	//  A tapped vehicle drives off; the rotary it empties is rewarded with its crate
	public void TapVehicle(GameObject argVehicle) {
		if (vehicles.Remove(argVehicle) == false || RotaryHandler.I.TryRemoveVehicle(rotaryId) == false) return;
		Destroy(argVehicle);
		RotaryHandler.SpawnedVehicleCount--;
		if (RotaryHandler.I.TrySetRotaryReward(rotaryId)) RotaryRewards.I.TryPlacePickUpReward(this);
	}

	public bool TryRemoveAllVehicles() {
		int tCount = vehicles.Count;
		foreach (GameObject dVehicle in vehicles) {
			if (dVehicle != null) Destroy(dVehicle);
		}
		vehicles.Clear();
		RotaryHandler.SpawnedVehicleCount -= tCount;
		return tCount > 0;
	}
}
