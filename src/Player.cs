/*
 * Holds a player's nickname and spell state: available spells, spells already activated, and the
 * selected spell, which GameManager moves into activatedSpell when it succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player
{
	public string Nickname;	
	
	private List<Spell> _availableSpells = new List<Spell>();
	
	public List<Spell>availableSpells
	{
		get
		{
			return _availableSpells;
		}
	}
	
	private List<Spell> _activatedSpell = new List<Spell>();
	
	public List<Spell> activatedSpell
	{
		get
		{
			return _activatedSpell;
		}
	}
	
	public Spell selectedSpell;

	public Player(string nickname)
	{
		Nickname = nickname;
	}
}
