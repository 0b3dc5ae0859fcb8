/*
 * Groups enums for skill kinds, including area damage shapes, and the stats that buffs and debuffs
 * change.
 */
using UnityEngine;

public class Enums {

	public enum skillType
	{
		SingleDamage,
		LineDamage,
		CircleDamage,
		ConeDamage,
		SquareDamage,
		CrossDamage,
		PlusDamage,

		Buff,
		Debuff
	}

	public enum buffEffects
	{
		Acc,
		Dmg,
		Range,
		Speed

	}

	public enum debuffEffects
	{
		Acc,
		Dmg,
		Range,
		Speed
	}

}
