/*
 * Holds one player's hand and the turn state of a round. PlayingTurn stores the last attack, and
 * ValidForAttack compares new plays with it until NewTurn clears it. PlayerManager copies the
 * dealt cards on NewGame and toggles selections through SelectCard. ThrowCard then removes the
 * selection, re-sorts and repositions the hand, and tells GameManager when it empties.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace JalbeRel.TLMN
{
	[Serializable]
	public class PlayingTurn
	{
		public GameManager gm;
		public CurrentAttackInfo info;
		public bool isNewTurn = true;
		public int currentPlayerIdx = -1;
		/// <summary>
		/// Set to the last player who attacked; NewTurn leaves it unchanged, unlike
		/// currentPlayerIdx.
		/// </summary>
		public int idxPlayerMain = -1;

		public void InitMe (GameManager gm) {
			this.gm = gm;
			isNewTurn = true;
		}

		public void UpdateCurrentTurn (int currentPlayerIdx, CurrentAttackInfo info) {
			idxPlayerMain = currentPlayerIdx;
			this.currentPlayerIdx = currentPlayerIdx;
			isNewTurn = false;
			this.info = info;
		}

		public bool ValidForAttack (CurrentAttackInfo info) {
			// In a new turn any play is accepted; otherwise the stored info decides.
			if (isNewTurn) {
				return true;
			} else {
				return this.info.ValidForAttack(info);
			}
		}

		public void NewTurn () {
			this.currentPlayerIdx = -1;
			this.isNewTurn = true;
			// info stays null until UpdateCurrentTurn first runs, so an early NewTurn skips the
			// reset.
			if (info != null) {
				info.ResetForNewTurn ();
			}
		}
	}

	public class PlayerManager : MonoBehaviour
	{
		[HideInInspector]
		public GameManager gameManager;
		public RectTransform rtCardViewContainer;
		public bool hasCardView;
		public bool isInTurn;
		public Image imgAvatar;
		public Text txtRank;
		public int idx = -1;
		public List<CardManager> cards = new List<CardManager>();
		[HideInInspector]
		public List<CardManager> lstSelectedCard = new List<CardManager>();
		public Text txtTotalCard_Debug;

		public void InitMe (GameManager gameManager) {
			this.gameManager = gameManager;
			lstSelectedCard = new List<CardManager>();
			imgAvatar.color = new Color32(255, 255, 255, 255);
			txtRank.text = string.Empty;
		}

		public void PassTurn () {
			isInTurn = false;
		}

		public void NewGame (List<CardManager> cards) {
			lstSelectedCard = new List<CardManager>();
			for (int i = 0; i < this.cards.Count; i++)
			{
				if (this.cards[i].view != null) {
					this.cards[i].DestroyView();
				}
			}
			this.cards = new List<CardManager>();
			for (int i = 0; i < cards.Count; i++)
			{
				// Each dealt card becomes a fresh CardManager built from its cardInfo, so the hand
				// shares no instances with the passed list.
				CardManager newCard = new CardManager();
				newCard.InitMe(gameManager, cards[i].cardInfo);
				if (hasCardView) {
					gameManager.CreateCardView(newCard);
					gameManager.MySetParent(newCard.view.rt, rtCardViewContainer);
				}
				this.cards.Add(newCard);
			}
			this.cards = gameManager.ArrangeCardFromSmallToLarge(this.cards);
			if (hasCardView) {
				PositionCardUI();
			}
			lstSelectedCard = new List<CardManager>();
			imgAvatar.color = new Color32(255, 255, 255, 255);
			ProcessDebug ();
		}

		public void PositionCardUI () {
			// Returns early on an empty hand, because the width is read from cards[0].
			if (cards.Count < 1) {
				Debug.Log("Hết bài");
				return;
			}
			// The first card's width is used for all cards. Each callback sets a card's sibling
			// order to its sorted index and tweens it to x over 0.1 seconds.
			gameManager.PositionCardCenterToUI(cards.Count, cards[0].view.rt.sizeDelta.x,(i, x) =>
			{
				CardManager c = cards[i];
				c.view.rt.SetSiblingIndex(i);
				c.view.gameObject.name = cards[i].cardInfo.ToViewName();
				LeanTween.move(c.view.rt, new Vector3(x, 0f, 0f), 0.1f);
			});
		}

		public void SelectCard (CardManager obj) {
			// A selected card is removed from lstSelectedCard by SameAs match; otherwise the
			// matching entry from cards is added, not obj itself.
			if (obj.selected) {
				for (int i = 0; i < lstSelectedCard.Count; i++)
				{
					if (lstSelectedCard[i].SameAs(obj)) {
						lstSelectedCard.RemoveAt(i);
						break;
					}
				}
				obj.DeSelectCard ();
			} else {
				for (int i = 0; i < cards.Count; i++)
				{
					if (cards[i].SameAs(obj)) {
						lstSelectedCard.Add(cards[i]);
						break;
					}
				}
				obj.SelectCard ();
			}
		}

		public void ResetSelectedCard () {
			for (int i = 0; i < lstSelectedCard.Count; i++)
			{
				lstSelectedCard[i].DeSelectCard ();
			}
			lstSelectedCard.Clear();
		}

		private int GetCardIdx (CardManager card) {
			for (int i = 0; i < this.cards.Count; i++)
			{
				if (this.cards[i].SameAs(card)) {
					return i;
				}
			}
			return -1;
		}

		private bool RemoveCard (CardManager card) {
			int idx = GetCardIdx(card);
			// A card that is not found is logged and skipped; ThrowCard ignores the result.
			if (idx == -1) {
				Debug.Log("Bài đã chọn không có trong danh sách bài gốc");
				return false;
			}
			cards[idx].DestroyMe ();
			cards[idx] = null;
			cards.RemoveAt(idx);
			ProcessDebug ();
			return true;
		}

		public void ThrowCard () {
			for (int i = 0; i < lstSelectedCard.Count; i++)
			{
				RemoveCard(lstSelectedCard[i]);
			}
			lstSelectedCard = new List<CardManager>();
			cards = gameManager.ArrangeCardFromSmallToLarge(cards);
			if (hasCardView) {
				PositionCardUI();
			}
			if (cards.Count == 0) {
				gameManager.SomePlayerWin(this);
			}
		}

		public void DisplayRankResult (int rank) {
			// The grey avatar marks a finished player; InitMe and NewGame restore white.
			imgAvatar.color = new Color32(100, 100, 100, 255);
			txtRank.text = rank.ToString();
		}

		private void ProcessDebug () {
			if (txtTotalCard_Debug != null) {
				txtTotalCard_Debug.text = "cards:" + cards.Count.ToString();
			}
		}
	}
}
