/*
 * Fills item slots from the remote app list once per controller instance. Awake resets the static
 * flag, and the first OnEnable copies the entries and shows the slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmartMoreAppsController : MonoBehaviour {
	
	public List<SmartMoreAppItem> itemList;

	static bool isLoaded = false;

	void Awake(){

		isLoaded = false;
	}

	void OnEnable() {

		if (!isLoaded) {
			
			LoadItemList ();
			
			isLoaded = true;
		}
	}

	void AddItemsList(){
	}

	void LoadItemList(){
		
		// Stops at the shorter of the two lists, so extra apps or extra slots are ignored.
		for (int i = 0; i < PelneVia.pelneVia.smartMoreApps.Count && i < itemList.Count; ++i) {
			
			itemList [i].appUrl = PelneVia.pelneVia.smartMoreApps [i].url;
			itemList [i].imageUrl = PelneVia.pelneVia.smartMoreApps [i].image;

			itemList [i].gameObject.SetActive (true);

			itemList [i].LoadItem ();
		}
	}
}
