/*
 * Schedules local notifications when AllLocalNotificationSend runs. It scans the containers under
 * GameController.sInstance for fields, animal pens, valuable trees and processing facilities,
 * taking the largest positive remaining time of each group. Facilities are scanned twice, once for
 * construction and once for production. Each of those times goes into m_TimeList, and the
 * no-access reminder is registered directly at a fixed delay. One final notification is then
 * registered at the largest time in the list. m_TimeList is the state shared by the Create
 * methods, and it is rebuilt on each send.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalNotificationManageer : MonoBehaviour {

	const string GAME_TITLE = "GAME_TITLE";
	const string FARM_COMPLETE = "LOCALNOTIFICATION_FARM_COMPLETE";
	const string PRODUCT_COMPLETE = "LOCALNOTIFICATION_PRODUCT_COMPLETE";
	const string BUILDING_COMPLETE = "LOCALNOTIFICATION_BUILDING_COMPLETE";
	const string FACILITY_COMPLETE = "LOCALNOTIFICATION_FACILITY_COMPLETE";
	const string STAR_METEORITE = "LOCALNOTIFICATION_STAR_METEORITE";
	const string NOACCESS = "LOCALNOTIFICATION_NOACCESS";
	const string ALLCOMPLETE = "LOCALNOTIFICATION_ALL_COMPLETE";


	List<int> m_TimeList = new List<int> ();

	int m_FieldTime = 0;
	int m_AnimalTime = 0;
	int m_TreeTime = 0;
	int m_BuildingTime = 0;
	int m_FacilityTime = 0;
	int m_StarMeteoriteTime = 0;
	int m_NoAccessTime = 0;

	/// <summary>
	/// Days of inactivity before the no-access reminder; CreateNotificationNoAccess turns this into
	/// seconds.
	/// </summary>
	int NoAccessLocalNotificationDay = 3;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	static Dictionary<string, int> cdk;
	static Dictionary<string, int> cdl;

	void CreateNotificationFarm(){
		int id = 0;
		string title = GameString.GetString(GAME_TITLE);
		string msg = GameString.GetString (FARM_COMPLETE);

		int time = 0;
		// Keeps the largest positive remaining time among the field children; children without a
		// FieldManager and times of zero or less are skipped. For example, remaining times 120, 0
		// and 300 leave time at 300.
		foreach (Transform child in GameController.sInstance.m_FieldBox.transform){
			FieldManager field = child.GetComponent <FieldManager>();
			if (field != null) {
				if(field.GetRemainingTime() > 0){
					if(time < field.GetRemainingTime()){
						time = field.GetRemainingTime();
					}
				}
			}
		}

		// Only a positive time is added, so a farm with nothing growing adds no entry.
		if (time > 0) {
			m_TimeList.Add( time );
		}
	}

	void CreateNotificationAnimal(){
		
		DomesticAnimalManager domesticAnimalManager = null;
		// All four pen containers are scanned together, so time ends as the single largest value
		// across them and domesticAnimalManager as the pen holding it. On a tie the first pen
		// found stays, because the comparison is strict.
		Transform[] AnimalBoxes = {
			GameController.sInstance.m_ChickenCoopBox.transform,
			GameController.sInstance.m_ApiaryBox.transform,
			GameController.sInstance.m_CowPastureBox.transform,
			GameController.sInstance.m_PigPenBox.transform
		};
		int id = 1;
		string title = GameString.GetString(GAME_TITLE);
		string msg = string.Empty;
		int time = 0;

		for (int i = 0; i < AnimalBoxes.Length; i++) {
			foreach (Transform child in AnimalBoxes[i]){
				DomesticAnimalManager domesticAnimal = child.GetComponent <DomesticAnimalManager>();
				if (domesticAnimal != null) {
					if(domesticAnimal.GetRemainingTime() > 0){
						if(time < domesticAnimal.GetRemainingTime()){
							time = domesticAnimal.GetRemainingTime();
							domesticAnimalManager = domesticAnimal;
						}
					}
				}
			}
		}

		if (time > 0) {
			if( domesticAnimalManager != null ){
				string sub = domesticAnimalManager.name;
				// Maps the pen's GameObject name to an item name for the message; any other name
				// is used unchanged.
				switch (sub) {
				case "CHICKENCOOP":
					sub = ItemList.EGG.ToString ();
					break;
				case "APIARY":
					sub = ItemList.HONEY.ToString ();
					break;
				case "COWPASTURE":
					sub = ItemList.MILK.ToString ();
					break;
				case "PIGPEN":
					sub = ItemList.PORK.ToString ();
					break;
				}
				msg = string.Format (GameString.GetString (PRODUCT_COMPLETE), GameString.GetStringInSentence (sub, true));
			}
			m_TimeList.Add( time );
		}
	}

	void CreateNotificationTree(){
		
		TreeManager treeManager = null;
		int id = 1;
		string title = GameString.GetString(GAME_TITLE);
		string msg = string.Empty;
		int time = 0;

		foreach (Transform child in GameController.sInstance.m_ValuableTreeBox.transform){
			TreeManager tree = child.GetComponent <TreeManager>();
			if (tree != null) {
				if(tree.GetRemainingTime() > 0){
					if(time < tree.GetRemainingTime()){
						time = tree.GetRemainingTime();
						treeManager = tree;
					}
				}
			}
		}

		if (time > 0) {
			if( treeManager != null ){
				string sub = treeManager.name;
				switch (sub) {
				case "BANANATREE":
					sub = ItemList.BANANA.ToString ();
					break;
				case "APPLETREE":
					sub = ItemList.APPLE.ToString ();
					break;
				case "CACAOTREE":
					sub = ItemList.CACAO.ToString ();
					break;
				case "COCONUTTREE":
					sub = ItemList.COCONUT.ToString ();
					break;
				case "PEARTREE":
					sub = ItemList.PEAR.ToString ();
					break;
				}
				msg = string.Format (GameString.GetString (PRODUCT_COMPLETE), GameString.GetStringInSentence (sub, true));
			}
			// Besides being added to the list, the tree time is also kept in m_TreeTime.
			m_TreeTime = time;
			m_TimeList.Add( time );
		}
	}

	void CreateNotificationBuilding(){

		ProcessingFacilityManager facilityManager = null;
		int id = 3;
		string title = GameString.GetString(GAME_TITLE);
		string msg = string.Empty;

		int time = 0;
		// Uses GetBuildingRemainingTime, the construction timer, while CreateNotificationFacility
		// scans the same transforms with GetRemainingTime.
		foreach (Transform child in GameController.GetFacilityTransforms()){
			ProcessingFacilityManager facility = child.GetComponent <ProcessingFacilityManager>();
			if (facility != null) {
				if(facility.GetBuildingRemainingTime() > 0){
					if(time < facility.GetBuildingRemainingTime()){
						time = facility.GetBuildingRemainingTime();
						facilityManager = facility;
					}
				}
			}
		}

		if (time > 0) {
			if( facilityManager != null ){
				msg = string.Format(GameString.GetString (BUILDING_COMPLETE), GameString.GetStringInSentence(facilityManager.name,true));
			}
			m_TimeList.Add( time );
		}
	}

	void CreateNotificationFacility(){

		ProcessingFacilityManager facilityManager = null;
		int id = 4;
		string title = GameString.GetString(GAME_TITLE);
		string msg = string.Empty;

		int time = 0;
		foreach (Transform child in GameController.GetFacilityTransforms()){
			ProcessingFacilityManager facility = child.GetComponent <ProcessingFacilityManager>();
			if (facility != null) {
				if(facility.GetRemainingTime() > 0){
					if(time < facility.GetRemainingTime()){
						time = facility.GetRemainingTime();
						facilityManager = facility;
					}
				}
			}
		}
		
		if (time > 0) {
			if( facilityManager != null ){
				msg = string.Format(GameString.GetString (FACILITY_COMPLETE), GameString.GetStringInSentence(facilityManager.name,true));
			}
			m_TimeList.Add( time );
		}
	}


	void CreateNotificationNoAccess(){
		int id = 7;
		string title = GameString.GetString(GAME_TITLE);
		string msg = GameString.GetString (NOACCESS);
		// 3 days × 24 × 60 × 60 gives 259200 seconds.
		int time = NoAccessLocalNotificationDay * 24 * 60 * 60;
		// This reminder is registered directly and adds nothing to m_TimeList, so it does not
		// affect the final time.
		LocalNotificationPlugin.Register(id,title,msg,time);
	}

	public void AllLocalNotificationSend()
	{
		// Nothing is scheduled when the push preference is off or while
		// FriendIslandController.In() is true.
		if( PrefsAccessor.GetUsePush() == false ){
			return;
		}

		if( FriendIslandController.In() ){
			return;
		}

		// A fresh list on each call keeps times from an earlier send out of this one.
		m_TimeList = new List<int>();

		CreateNotificationFarm();
		CreateNotificationAnimal();
		CreateNotificationTree();
		CreateNotificationBuilding();
		CreateNotificationFacility();
		CreateNotificationNoAccess ();

		int MinTime = 0;
		// MinTime ends as the largest entry: with times 300, 1800 and 600 it becomes 1800, the
		// point when the last tracked task is done.
		for (int i = 0; i < m_TimeList.Count; i++) {
			if (MinTime < m_TimeList[i]) {
				MinTime = m_TimeList[i];
			}
		}

		int id = 8;
		string title = GameString.GetString(GAME_TITLE);
		string msg = GameString.GetString (ALLCOMPLETE);
		// An empty list leaves MinTime at 0, and then no completion notification is registered.
		if (MinTime > 0) {
			LocalNotificationPlugin.Register(id,title,msg,MinTime);
		}
	}
}
