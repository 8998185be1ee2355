using UnityEngine;
using System.Collections.Generic;

namespace JalbeRel.TLMN
{
	/// <summary>
	/// Shows the last play on the table, from a pool of AttackCardView that are hidden and reused.
	/// </summary>
	public class AttackCardManager : MonoBehaviour
	{
		[HideInInspector]
		public GameManager gameManager;
		public GameObject attackCardViewPrefab;
		public RectTransform rtCardViewContainer;
		public List<AttackCardView> lstAttackCardView = new List<AttackCardView>();

		public void InitMe (GameManager gameManager) {
			this.gameManager = gameManager;
			HideAll ();
		}

		/// <summary>
		/// Shows these cards in place of the ones before. Each view keeps the card's cardInfo, so the
		/// CardManagers may be destroyed afterwards.
		/// </summary>
		public void SetCard (List<CardManager> cards, Vector3 startPos, bool isPlaySound) {
			HideAll ();
			List<AttackCardView> views = new List<AttackCardView>();
			for (int i = 0; i < cards.Count; i++)
			{
				AttackCardView view = GetFreeView ();
				view.Recycle(gameManager, cards[i].cardInfo, startPos);
				views.Add(view);
			}
			if (isPlaySound) {
				gameManager.PlaySoundThrowCard ();
			}
			if (views.Count < 1) {
				return;
			}
			views = gameManager.ArrangeCardFromSmallToLarge(views);
			gameManager.PositionCardCenterToUI(views.Count, views[0].rt.sizeDelta.x, (i, x) =>
			{
				AttackCardView v = views[i];
				v.rt.SetSiblingIndex(i);
				v.gameObject.name = v.cardInfo.ToViewName();
				v.rt.position = v.startPos;
				LeanTween.move(v.rt, new Vector3(x, 0f, 0f), 0.1f);
			});
		}

		public void HideAll () {
			for (int i = 0; i < lstAttackCardView.Count; i++)
			{
				lstAttackCardView[i].UnUseMe ();
			}
		}

		private AttackCardView GetFreeView () {
			for (int i = 0; i < lstAttackCardView.Count; i++)
			{
				if (!lstAttackCardView[i].gameObject.activeSelf) {
					return lstAttackCardView[i];
				}
			}
			AttackCardView view = gameManager.MyInstance(attackCardViewPrefab).GetComponent<AttackCardView>();
			gameManager.MySetParent(view.rt, rtCardViewContainer);
			lstAttackCardView.Add(view);
			return view;
		}
	}
}
