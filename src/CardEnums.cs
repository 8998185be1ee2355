/*
 * Enumerates four card types and four playing types, each led by None.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalbeRel.TLMN
{
	public enum E_CardType
	{
		None,
		Bick,
		Chuon,
		Ro,
		Co
	}
	public enum E_PlayingType
	{
		None,
		Coc,
		Sanh,
		Doi,
		DoiThong
	}
}
