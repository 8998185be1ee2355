/*
 * Builds every object the game's scene needs and wires their fields to one another: a map canvas
 * with a start button and four mode buttons with their lights, and a game-play canvas with four
 * seats, a table and the play buttons. Each button made through Add is stored under a short word.
 * Click turns a typed line into a press of that button through StandInPlayer.Click, or into a
 * direct click on one of seat 0's card views for "card N". Build empties the player's object list
 * first, so StandInPlayer.StartScene must come after it to call Start on the new objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace JalbeRel.TLMN.Example
{
	/// <summary>
	/// Builds in code the objects that the game's scene holds, with their fields wired, and turns a
	/// typed line into the click that a player makes.
	/// </summary>
	public class Scene
	{
		public MapManager map;
		public GameManager game;
		/// <summary>
		/// Maps the typed word, such as "start", "mode 3" or "draw", to its button. The map's
		/// button and the game's button are both named "Play", so they are told apart here as
		/// "start" and "play".
		/// </summary>
		public Dictionary<string, Button> buttons = new Dictionary<string, Button>();

		public static Scene Build () {
			// Clears the objects, waiting coroutines and clock left by an earlier Build, which
			// each test makes. Otherwise old objects would be started and printed again.
			StandInPlayer.NewScene();
			Scene scene = new Scene();
			MapManager map = scene.map = Make("MapManager", null).AddComponent<MapManager>();
			GameManager game = scene.game = Make("GameManager", null).AddComponent<GameManager>();

			map.gameManager = game;
			map.goIsLand = Make("Island", null);
			map.canvasMap = Make("Map", null);
			map.btnPlay = scene.Add("start", "Play", map.canvasMap, 0, -200, map.OnPlayClick);
			map.txtPlay = Make("Label", map.btnPlay.gameObject).AddComponent<Text>();
			for (int i = 1; i <= 4; i++) {
				// Copied so that each listener keeps its own mode; a lambda capturing i would see
				// 5 once the loop ends. Both lights and buttons sit at x = i*150-375, that is
				// -225, -75, 75 and 225.
				int mode = i;
				map.lstModeTouchLight.Add(Make("Light" + i, map.canvasMap, i * 150 - 375, 0));
				scene.Add("mode " + i, "Mode" + i, map.canvasMap, i * 150 - 375, 0, () => map.BtnMode_OnClick(mode));
			}

			// All game-play objects hang under this canvas, so hiding it hides them and, through
			// StopInactive, drops their waiting coroutines.
			GameObject gamePlay = map.canvasGamePlay = Make("GamePlay", null);
			game.mapManager = map;
			game.cacheManager = Make("CacheManager", null).AddComponent<CacheManager>();
			game.cacheManager.cardViewPrefab = Prefab<CardView>("Card", out Image face, out Image avatar, out RectTransform rt);
			CardView cardView = game.cacheManager.cardViewPrefab.GetComponent<CardView>();
			cardView.cardImg = face;
			cardView.cardAvatar = avatar;
			cardView.rt = rt;
			cardView.cardAnimator = cardView.gameObject.AddComponent<Animator>();
			cardView.cardAnimator.enabled = false;
			// Makes 52 sprites named by letter, then number: d1..d13, c1..c13, b1..b13, a1..a13,
			// in that order. Index 0 is "d1" and index 51 is "a13".
			game.cacheManager.lstCardSprite = "dcba".SelectMany(t => Enumerable.Range(1, 13).Select(n => new Sprite { name = t.ToString() + n })).ToList();
			game.cacheManager.lstCardAvatarSprite = Enumerable.Range(1, 13).Select(n => new Sprite { name = n.ToString() }).ToList();

			game.attackCardManager = Make("Table", gamePlay, 0, 50).AddComponent<AttackCardManager>();
			game.attackCardManager.rtCardViewContainer = game.attackCardManager.GetComponent<RectTransform>();
			game.attackCardManager.attackCardViewPrefab = Prefab<AttackCardView>("AttackCard", out face, out avatar, out rt);
			AttackCardView attackCardView = game.attackCardManager.attackCardViewPrefab.GetComponent<AttackCardView>();
			attackCardView.cardImg = face;
			attackCardView.cardAvatar = avatar;
			attackCardView.rt = rt;

			game.players = new List<PlayerManager>();
			float[][] seats = { new float[] { 0, -300 }, new float[] { 450, 0 }, new float[] { 0, 300 }, new float[] { -450, 0 } };
			for (int i = 0; i < 4; i++) {
				PlayerManager pm = Make("Seat" + i, gamePlay, seats[i][0], seats[i][1]).AddComponent<PlayerManager>();
				pm.imgAvatar = Make("Avatar", pm.gameObject).AddComponent<Image>();
				pm.txtRank = Make("Rank", pm.gameObject).AddComponent<Text>();
				pm.txtTotalCard_Debug = Make("Count", pm.gameObject).AddComponent<Text>();
				// Only seat 0 shows its cards. Click's "card N" reads this seat and needs its Hand
				// to be active.
				if (i == 0) {
					pm.hasCardView = true;
					pm.rtCardViewContainer = Make("Hand", pm.gameObject).GetComponent<RectTransform>();
				}
				game.players.Add(pm);
			}

			game.playerButtonContainer = Make("Buttons", gamePlay, 0, -150);
			game.btnPlay = scene.Add("play", "Play", game.playerButtonContainer, 100, 0, game.OnPlayClick);
			game.btnPlay.interactable = false;
			game.btnPass = scene.Add("pass", "Pass", game.playerButtonContainer, -100, 0, game.OnPassClick);
			scene.Add("reset", "Reset", gamePlay, 300, -150, game.OnBtnResetSelectedClick);
			game.endRoundContainer = Make("EndRound", gamePlay);
			scene.Add("draw", "Draw", game.endRoundContainer, 0, 0, game.OnDrawClick);
			scene.Add("quit", "Quit", gamePlay, -500, 350, game.BtnQuit_OnClick);
			scene.Add("newturn", "Test_NewTurn", gamePlay, 500, 350, game.Test_NewTurn);
			scene.Add("showp2", "Test_ShowAllCardP2", gamePlay, 500, 300, game.Test_ShowAllCardP2);
			game.txtStatus = Make("Status", gamePlay, 0, 350).AddComponent<Text>();
			game.throwCardSound = Make("ThrowSound", gamePlay).AddComponent<AudioSource>();
			return scene;
		}

		/// <summary>
		/// One typed line as a click. Returns what is said when the click changes nothing, else null.
		/// </summary>
		public string Click (string line) {
			// Empty entries are dropped, so "mode   3" joins back to "mode 3" at the lookup below.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 2 && words[0] == "card") {
				PlayerManager pm = game.players[0];
				// Rejects a non-number, an index outside seat 0's hand (with 13 cards, "card 13"
				// fails) and a hand that is hidden, as it is while the map shows.
				if (!int.TryParse(words[1], out int i) || i < 0 || i >= pm.cards.Count || !pm.rtCardViewContainer.gameObject.activeInHierarchy) {
					return "there is no card " + words[1];
				}
				pm.cards[i].view.OnCardClick();
				return null;
			}
			if (!buttons.TryGetValue(string.Join(" ", words), out Button button)) {
				return "unknown: " + line;
			}
			// A button that is not interactable, not enabled or not active in the hierarchy gets
			// no handler call and yields the message.
			return StandInPlayer.Click(button) ? null : line.Trim() + ": the button is disabled or hidden";
		}

		Button Add (string word, string name, GameObject parent, float x, float y, Action onClick) {
			Button button = Make(name, parent, x, y).AddComponent<Button>();
			button.onClick.AddListener(onClick);
			buttons[word] = button;
			return button;
		}

		/// <summary>
		/// The added RectTransform replaces the object's Transform. With worldPositionStays false,
		/// (x, y) is kept as the position relative to the parent; a null parent makes a root
		/// object.
		/// </summary>
		static GameObject Make (string name, GameObject parent, float x = 0, float y = 0) {
			GameObject go = new GameObject(name);
			RectTransform rt = go.AddComponent<RectTransform>();
			rt.SetParent(parent == null ? null : parent.transform, false);
			rt.localPosition = new Vector3(x, y, 0f);
			return go;
		}

		/// <summary>
		/// A hidden card prefab: the face on the card itself, the avatar on a child.
		/// </summary>
		static GameObject Prefab<T> (string name, out Image face, out Image avatar, out RectTransform rt) where T : MonoBehaviour, new() {
			GameObject go = Make(name, null);
			// Hidden, so StartScene skips it and PrintScreen does not print it. The 100 by 150
			// size gives the card width that the layout uses.
			go.SetActive(false);
			go.AddComponent<T>();
			face = go.AddComponent<Image>();
			avatar = Make("Avatar", go).AddComponent<Image>();
			rt = go.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(100f, 150f);
			return go;
		}
	}
}
