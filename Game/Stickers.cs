/*
 * Declares enums for venues, two speeds and dance steps, with steps grouped four per dance-name
 * prefix.
 */
using UnityEngine;

public enum EVenue
{
	None = -1,
	NYN,
	MYP,
	LAR,
	VIP,
	/// <summary>
	/// Count is 4, the number of real venues, because None is -1 and NYN starts at 0.
	/// </summary>
	Count
}

public enum Speed
{
	Fast,
	Slow
}

public enum Steps
{
	/// <summary>
	/// Salsa steps take values 0 to 3, and each later style follows in blocks of four.
	/// </summary>
	Salsa_SideStep,
	Salsa_ForwardBack,
	Salsa_Travel,
	Salsa_BackStep,
	Merengue_March,
	Merengue_TwoStep,
	Merengue_SixCount,
	Merengue_MellatroShuffle,
	Cumbia_TwoStep,
	Cumbia_ForwardBack,
	Cumbia_SleekLeg,
	Cumbia_SugarCane,
	Reggaeton_Stomp,
	Reggaeton_KneeLift,
	Reggaeton_Destroza,
	Reggaeton_Bounce
}
