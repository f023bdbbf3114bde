using UnityEngine;

/// <summary>
/// The level editor's item bar: tabs of placeable prefabs (a set for each level type) shown a few
/// at a time on the bar's item buttons. An item button's action is itemPrefix and its prefab's name.
/// </summary>
public class TabManager : MonoBehaviour {
	
	public static string itemPrefix = "item:";
	
	[System.Serializable]
	public class ItemTab {
		/// <summary>
		/// The tab button's action; it ends in "Tab".
		/// </summary>
		public string action;
		public GameObject[] desertItems;
		public GameObject[] undergroundItems;
		public GameObject[] forestItems;
	}
	
	public ItemTab[] tabs;
	
	/// <summary>
	/// The bar's item buttons, left to right.
	/// </summary>
	public Button[] itemButtons;
	
	private GameObject[] items = new GameObject[0];
	private int firstShown = 0;
	
	public static TabManager singleton;
	
	void Awake() {
		singleton = this;
	}
	
	/// <summary>
	/// Shows the first tab with the items of the current level's type.
	/// </summary>
	public void Initialize() {
		SelectTab(tabs[0].action);
	}
	
	public void SelectTab(string action) {
		foreach(ItemTab tab in tabs) {
			if(tab.action == action) {
				LevelObject.LevelTypes levelType = GameController.levelObj.LevelType;
				if(levelType == LevelObject.LevelTypes.desert) {
					items = tab.desertItems;
				} else if(levelType == LevelObject.LevelTypes.underground) {
					items = tab.undergroundItems;
				} else {
					items = tab.forestItems;
				}
				firstShown = 0;
				ShowItems();
			}
		}
	}
	
	/// <summary>
	/// Moves the shown items by one along the list; false when there is nothing more that way.
	/// </summary>
	public bool ScrollItemList(int direction) {
		int newFirst = firstShown + direction;
		if(newFirst < 0 || newFirst + itemButtons.Length > items.Length) {
			return false;
		}
		firstShown = newFirst;
		ShowItems();
		return true;
	}
	
	public GameObject GetPrefab(string action) {
		string itemName = action.Substring(itemPrefix.Length);
		foreach(GameObject item in items) {
			if(item.name == itemName) {
				return item;
			}
		}
		return null;
	}
	
	private void ShowItems() {
		for(int i = 0; i < itemButtons.Length; i++) {
			int index = firstShown + i;
			bool shown = index < items.Length;
			itemButtons[i].gameObject.SetActiveRecursively(shown);
			if(shown) {
				itemButtons[i].action = itemPrefix + items[index].name;
			}
		}
	}
}
