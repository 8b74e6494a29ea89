using UnityEngine;

/// <summary>
/// The "GUI" object's receiver of the motorcycle's messages: the menu keys, the crash and the ground
/// state.
/// </summary>
public class MenuGui : MonoBehaviour {

	public GameObject crashedMenu;
	public bool onGround;

	void LoadLevelSelect(){
		Application.LoadLevel("LevelSelect");
	}

	void Restart(){
		Application.LoadLevel(Application.loadedLevelName);
	}

	void Crashed(){
		crashedMenu.SetActive(true);
	}

	void OnGround(){
		onGround = true;
	}

	void OffGround(){
		onGround = false;
	}
}
