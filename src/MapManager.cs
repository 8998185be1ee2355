/*
 * Switches the scene between a mode-selection map and the gameplay screen. Start preselects mode 1
 * and shows the map. OnPlayClick hides the map, activates the GameManager object, calls its InitMe
 * and raises goIsLand. ShowMe reverses the canvases and lowers goIsLand.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace JalbeRel.TLMN
{
	public class MapManager : MonoBehaviour {
		public Button btnPlay;
		public Text txtPlay;
		public GameManager gameManager;
		public GameObject canvasGamePlay;
		public GameObject canvasMap;
		public GameObject goIsLand;
		public List<GameObject> lstModeTouchLight = new List<GameObject>();

		private void Start () {
			if (!Application.isEditor) {
				Debug.logger.logEnabled = false;
			}
			BtnMode_OnClick(1);
			ShowMe ();
		}

		public void BtnMode_OnClick (int mode) {
			for (int i = 0; i < lstModeTouchLight.Count; i++) {
				// Modes are one-based, so mode 2 lights lstModeTouchLight[1] and turns every other
				// entry off. A mode outside 1 to 4 keeps the old label but still enables the play
				// button.
				if (mode == (i + 1)) {
					lstModeTouchLight[i].gameObject.SetActive(true);
				} else {
					lstModeTouchLight[i].gameObject.SetActive(false);
				}
			}
			switch (mode) {
				case 1:
					txtPlay.text = "Play Normal mode";
					break;
				case 2:
					txtPlay.text = "Play No 2 card mode";
					break;
				case 3:
					txtPlay.text = "Play Win by 2 card mode";
					break;
				case 4:
					txtPlay.text = "Play Win by 3 card mode";
					break;
			}
			btnPlay.interactable = true;
		}

		public void OnPlayClick () {
			canvasMap.gameObject.SetActive(false);
			canvasGamePlay.gameObject.SetActive(true);
			gameManager.gameObject.SetActive(true);
			gameManager.InitMe ();
			goIsLand.transform.position = new Vector3 (-53.83485f, -2, -6.092682f);
		}

		public void ShowMe () {
			canvasGamePlay.gameObject.SetActive(false);
			gameManager.gameObject.SetActive(false);
			canvasMap.gameObject.SetActive(true);
			goIsLand.transform.position = new Vector3 (-53.83485f, -5.738365f, -6.092682f);
		}
	}
}
