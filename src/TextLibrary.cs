/*
 * Holds the game's text pools. Start fills fixed lists of crew replies, combat cries and story
 * lines, then loads four name lists from text assets assigned in the Inspector. The Generate
 * methods each return a random entry from the loaded name lists, so they give usable values only
 * after Start has run. The message lists are internal and mutable, so any code in the assembly
 * that holds this component can read or change them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class TextLibrary : MonoBehaviour
{
	/// <summary>
	/// ActionInfos gets a single tutorial entry in Start; all of these lists stay empty until Start
	/// runs.
	/// </summary>
	internal List<string> ActionInfos = new List<string>();
	internal List<string> STORY_StartSail = new List<string>();
	internal List<string> STORY_EndSail = new List<string>();
	internal List<string> STORY_SuddenSail = new List<string>();
	internal List<string> StopSailMessages = new List<string>();
	internal List<string> SailMessages = new List<string>();
	internal List<string> HitMessages = new List<string>();
	internal List<string> IdleMessages = new List<string>();
	internal List<string> CombatMessages = new List<string>();
	internal List<string> EatMessages = new List<string>();
	internal List<string> ReadyMessages = new List<string>();
	internal List<string> FireMessages = new List<string>();
	internal List<string> HungerMessages = new List<string>();
	internal List<string> GrappleMessages = new List<string>();
	internal List<string> NegativeMessages = new List<string>();
	internal List<string> AgreeMessages = new List<string>();
	internal List<string> ReprimandMessages = new List<string>();
	
	internal List<string> FirstName = new List<string>();
	internal List<string> SurrName = new List<string>();
	internal List<string> TownName = new List<string>();
	internal List<string> CrewName = new List<string>();
	/// <summary>
	/// All four assets must be assigned before Start. LoadNames reads them in the order first,
	/// surname, town, crew, so a missing asset throws a NullReferenceException there and leaves its
	/// own list and every later list empty.
	/// </summary>
	public TextAsset Prefab_FirstNames;
	public TextAsset Prefab_SurrNames;
	public TextAsset Prefab_TownsNames;
	public TextAsset Prefab_CrewNames;
	
	void Start()
	{
		
		NegativeMessages.Add("HELL no!");
		NegativeMessages.Add("I'm not in the mood.");
		NegativeMessages.Add("BUGGER OFF!");
		NegativeMessages.Add("SOD THAT!");
		NegativeMessages.Add("Not a chance!");
		NegativeMessages.Add("You want me to WHAT?");
		NegativeMessages.Add("Not going to happen.");
		NegativeMessages.Add("Cap'n, piss off!");
		NegativeMessages.Add("NO!");
		NegativeMessages.Add("I'd rather take my chances with a shark!");
		NegativeMessages.Add("Hang me or shoot me, I won't do it!");
		NegativeMessages.Add("Worst, cap´n EVER!");
		NegativeMessages.Add("Who died and made you boss?");
		NegativeMessages.Add("I REALLY don't like you sir.");
		NegativeMessages.Add("With all due respect, you can get someone else to do it.");
		
		
		
		AgreeMessages.Add("AYE AYE CAP'N");
		AgreeMessages.Add("Well blow me down, I'm on it sir!");
		AgreeMessages.Add("My pleasure Cap'n!");
		AgreeMessages.Add("Aye!");
		AgreeMessages.Add("Of course sir!");
		AgreeMessages.Add("Happy to oblige");
		AgreeMessages.Add("I'm on it!");
		AgreeMessages.Add("On it!");
		AgreeMessages.Add("I was getting bored, thanks!");
		AgreeMessages.Add("No rest for the wicked!");
		
		ReprimandMessages.Add("Get to work!");
		ReprimandMessages.Add("Stop slacking!");
		ReprimandMessages.Add("It'll be the gallows for you if you don't get on it now!");
		ReprimandMessages.Add("Would you rather walk the plank?");
		
		
		//Tutorial message
		ActionInfos.Add("Select destination on the World Map!");
		
		// The (A) marker stays as literal text in these strings; nothing in this class replaces
		// it.
		STORY_StartSail.Add("And so we set sail to (A)!");
		STORY_StartSail.Add("Navigator, Set sail towards (A)!");
		STORY_EndSail.Add("After a long voyage we arrived!");
		STORY_SuddenSail.Add("Suddenly we discovered (A)!");
		SailMessages.Add("Time to sail!");
		SailMessages.Add("Get ready!");
		GrappleMessages.Add("Time to grapple!");
		GrappleMessages.Add("Get yer hooks!");
		HitMessages.Add("Ugh");
		HitMessages.Add("Arg");
		HitMessages.Add("Uuh");
		HitMessages.Add("Aaah");
		FireMessages.Add("Fire!");
		FireMessages.Add("Boom!");
		
		HungerMessages.Add("I need food!");
		HungerMessages.Add("We need cook to make food!");
		HungerMessages.Add("I am starving!");
		HungerMessages.Add("Feed me or i will die!");
		HungerMessages.Add("I could eat a horse!");
		HungerMessages.Add("I'm feeling quite hungry!");
		HungerMessages.Add("FEED US YOU CUR!");
		
		IdleMessages.Add("Yo Ho Ho!");
		IdleMessages.Add("Ahoy!");
		IdleMessages.Add("Yarr!");
		IdleMessages.Add("Booty anywhere?");
		IdleMessages.Add("Hmm");
		IdleMessages.Add("Where's me grog!");
		IdleMessages.Add("What would you do with a drunken sailor!");
		IdleMessages.Add("Does anyone know a sea shanty?");
		IdleMessages.Add("Where are the cards?");
		IdleMessages.Add("Who is on watch today?");
		
		
		CombatMessages.Add("Dead men tell no tales!");
		CombatMessages.Add("Scurvy dog!");
		CombatMessages.Add("Hang 'im from the yardarm!");
		CombatMessages.Add("Kill everyone!");
		CombatMessages.Add("No mercy!");
		CombatMessages.Add("Curse you!");
		CombatMessages.Add("Rapscallion!");
		CombatMessages.Add("You're no match for me YAR!");
		CombatMessages.Add("I'll have your teeth!");
		CombatMessages.Add("Bloody ´em up!");
		
		
		EatMessages.Add("Yum!");
		EatMessages.Add("Food!");
		EatMessages.Add("Chow!");
		EatMessages.Add("Grub!");
		
		ReadyMessages.Add("Ready!");
		ReadyMessages.Add("Next!");
		
		StopSailMessages.Add("Stop the sail!");
		StopSailMessages.Add("Halt the ship!");
		StopSailMessages.Add("STOP, STOP STOOOOOP!");
		StopSailMessages.Add("Toss the anchor!");
		
		// Runs after every message list is filled, so an exception while loading names cannot
		// leave those lists empty.
		LoadNames();
	}
	
	public string GenerateRandomName()
	{
		// Integer Random.Range excludes its max, so with 40 first names the index is 0 to 39.
		// First name and surname are drawn independently and joined with one space. With an empty
		// list, Range(0,0) returns 0 and the indexing throws.
		return FirstName[UnityEngine.Random.Range(0,FirstName.Count)] + " " + SurrName[UnityEngine.Random.Range(0,SurrName.Count)];
	}
	
	public string GenerateRandomTownName()
	{
		// Same draw as above, over TownName alone.
		return TownName[UnityEngine.Random.Range(0,TownName.Count)];
	}
	
	public string GenerateRandomCrewName()
	{
		// Entries here can contain spaces, since LoadNames keeps them for this list only.
		return CrewName[UnityEngine.Random.Range(0,CrewName.Count)];
	}
	
	void LoadSkills()
	{
	}
	
	/// <summary>
	/// Splits each asset on '\n' and '\r', so "\r\n" line endings leave empty pieces, which are
	/// skipped.
	/// </summary>
	void LoadNames()
	{
		string text = Prefab_FirstNames.text;
		string[] _split =  text.Split(new Char [] {'\n', '\r'});
		
		for(int i=0; i < _split.Length; i++)
		{
			// For example, "Anne\r\nBo" splits into "Anne", "" and "Bo", and this check drops the
			// empty middle piece. Duplicate lines are kept, so a repeated name is picked more
			// often.
			if(_split[i].Length > 0)
			{
				// Every space is removed, not just the outer ones, so "Mary Ann" becomes
				// "MaryAnn". The length check runs before the removal, so a line made only of
				// spaces is added as an empty string.
				FirstName.Add(_split[i].Replace(" ",string.Empty));
			}
		}
		
		
		
		text = Prefab_SurrNames.text;
		_split =  text.Split(new Char [] {'\n', '\r'});
		
		for(int i=0; i < _split.Length; i++)
		{
			if(_split[i].Length > 0)
			{
				SurrName.Add(_split[i].Replace(" ",string.Empty));
			}
		}
		
		
		
		text = Prefab_TownsNames.text;
		_split =  text.Split(new Char [] {'\n', '\r'});
		
		for(int i=0; i < _split.Length; i++)
		{
			if(_split[i].Length > 0)
			{
				TownName.Add(_split[i].Replace(" ",string.Empty));
			}
		}
		
		
		text = Prefab_CrewNames.text;
		_split =  text.Split(new Char [] {'\n', '\r'});
		
		for(int i=0; i < _split.Length; i++)
		{
			if(_split[i].Length > 0)
			{
				// No space removal here, so a two-word line such as "Sea Dogs" stays as written.
				CrewName.Add(_split[i]);
			}
		}
	}
}
