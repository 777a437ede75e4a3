/*
 * Drives a story panel that types narration and up to three answer choices one character at a
 * time, with a click sound per character. The coroutine sequences are the opening questionnaire,
 * the sail start and end narrations, and random crew events. Each sequence starts the Write and
 * WriteQuestions coroutines and then polls for results. Button clicks reach Answer. In the
 * questionnaire, Answer records a world-description word, rolls a new random look or advances
 * `stage`. In a crew event, Answer sets `pirate_answer`, which PirateStoryLogic turns into changes
 * to gold, morale, salary, items or a battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives the story panel. Coroutines here poll the shared flags `writing`, `stage` and `pirate_answer`,
/// which the typing coroutines and Answer() change. Only one sequence should run at a time, because
/// a second one would reset those flags under the first.
/// </summary>
public class StoryWriter : MonoBehaviour
{
	/// <summary>
	/// Played forward or back by Toggle to show or hide the panel.
	/// </summary>
	public UITweener tweener;
	public UILabel label;
	public UILabel answer1;
	public UILabel answer2;
	public UILabel answer3;
	/// <summary>
	/// Counts the questionnaire steps the player has passed. StartStory waits while it equals the
	/// current step, and Answer increments it, so it runs from 0 to 5 over one questionnaire.
	/// </summary>
	int stage = 0;
	/// <summary>
	/// True while Write is typing into `label`. Callers start Write and then poll this flag to know
	/// when the text is complete.
	/// </summary>
	internal bool writing;
	/// <summary>
	/// True while WriteQuestions is typing the choices. Answer ignores every click during that
	/// time, so a choice cannot be picked half-written.
	/// </summary>
	bool writingquestions = false;
	/// <summary>
	/// This field and the four after it hold the last look rolled by SetLook, each an index into
	/// the matching Engine.instance.Equips list.
	/// </summary>
	internal int face;
	internal int hair;
	internal int shirt;
	internal int jacket;
	internal int acc;
	/// <summary>
	/// Tint colours rolled by SetLook, each paired with the index field of the same slot above.
	/// </summary>
	internal Color face2;
	internal Color hair2;
	internal Color shirt2;
	internal Color jacket2;
	internal Color acc2;
	internal float pitch = 0;
	/// <summary>
	/// Set to "story" by StartStory and to "pirate" by PirateStory, and read by Answer to decide
	/// what a click means. StartSailBegin and StartSailEnd leave it unchanged.
	/// </summary>
	internal string storymode = "none";
	string story_message = string.Empty;
	
	void Update ()
	{
	}
	
	public void Toggle(){
		tweener.Toggle();
	}
	
	/// <summary>
	/// Acts on the text of a chosen answer, and only in story mode. It returns true only for
	/// "Change Look", after rolling a new look, which tells Answer not to advance `stage`. "Yes"
	/// turns the tutorial on but still returns false.
	/// </summary>
	public bool AnswerData(string msg)
	{
		if(storymode == "story")
		{
			if(msg == "Yes")
			{
				STATE.instance.tutorial = true;
				STATE.instance.tutorial_stage = 0;
			}
			
			if(msg == "Change Look")
			{
				SetLook(true);
				
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Receives the clicked button's transform, whose name must be "1", "2" or "3". A click on a
	/// slot whose label is empty is dropped, so in a step with only one filled slot, such as "Begin
	/// Game", only that button responds.
	/// </summary>
	public void Answer(Transform button)
	{
		if(writingquestions){
			return;
		}
		
		if(button.name == "1" && answer1.text == string.Empty){
			return;
		}
		
		if(button.name == "2" && answer2.text == string.Empty){
			return;
		}
		
		if(button.name == "3" && answer3.text == string.Empty){
			return;
		}

		bool do_action = false;
		
		if(storymode == "story")
		{
			
			if(button.name == "1"){
				// AnswerData runs before the word lookup below, so a "Change Look" click at stage
				// 3 rolls a look and then returns early further down.
				do_action = AnswerData(answer1.text);
			}
			if(button.name == "2"){
				do_action = AnswerData(answer2.text);
			}
			if(button.name == "3"){
				do_action = AnswerData(answer3.text);
			}
			
			// Stages 0 to 2 each map the button number to a word by position. For example, button
			// "2" at stage 1 gives index 2-1=1 and adds "peace". Stages 3 and 4 add nothing.
			if(stage == 0){
				string[] words = new string[]{"sick","amazing","trouble"};
				STATE.instance.WorldDescription.Add(words[int.Parse(button.name)-1]);
			}
			else if(stage == 1){
				string[] words = new string[]{"war","peace","magic"};
				STATE.instance.WorldDescription.Add(words[int.Parse(button.name)-1]);
			}
			else if(stage == 2){
				string[] words = new string[]{"brave","lazy","coward"};
				STATE.instance.WorldDescription.Add(words[int.Parse(button.name)-1]);
			}
		}
		else if(storymode == "pirate")
		{
			// In pirate mode the button number is stored in `pirate_answer`, which PirateStory polls. A
			// nonzero value ends its wait for an answer.
			if(button.name == "1"){
				pirate_answer = 1;
			}
			if(button.name == "2"){
				pirate_answer = 2;
				// The "Close" button sits in slot 2, and resetting `pirate_answer` to 0 here is what lets
				// PirateStory leave its final wait loop.
				if(answer2.text == "Close"){
					pirate_answer = 0;
				}
			}
			if(button.name == "3"){
				pirate_answer = 3;
			}
			// Pirate mode clears the choices but never touches `stage`. PirateStory advances on
			// `pirate_answer` alone.
			ClearQuestions();
			return ;
		}

		// Returning here keeps the choices on screen and `stage` unchanged. StartStory stays in
		// its stage-3 wait, so the player can reroll again or confirm.
		if(do_action){
			return;
		}
		
		// Clearing the choices and then incrementing `stage` releases StartStory's current
		// `while(stage == n)` loop within half a second.
		ClearQuestions();
		stage++;
	}
	
	/// <summary>
	/// Runs the opening questionnaire. It types three questions whose answers feed
	/// STATE.instance.WorldDescription, then shows a rolled look to confirm or reroll, then a
	/// "Begin Game" step. Finally it hides the panel and starts SaveNewGame. The flags are reset
	/// first so that state left by an earlier sequence cannot release the waits early.
	/// </summary>
	public IEnumerator StartStory() {
		storymode = "story";
		stage = 0;
		writing = false;
		writingquestions = false;
		
		
		bool writestory = true;
		
		if(writestory)
		{
			yield return new WaitForSeconds (1.0f);
			
			// Delay per character for narration. The choices type at half this rate, 0.005 s per
			// character.
			float delay_question = 0.01f;
			
			// StartCoroutine runs Write up to its first yield straight away, so `writing` is
			// already true when the loop below first checks it. If the label is disabled, Write
			// leaves `writing` false and the loop ends at once.
			StartCoroutine(Write("...", delay_question ));
			while(writing){
				yield return new WaitForSeconds(0.1f);
			}			
			
			
			StartCoroutine(Write("What do you think about "+STATE.instance.world_name+"?", delay_question ));
			while(writing){
				yield return new WaitForSeconds(1f);
			}
			
			
			// The choices are not awaited. Answer rejects clicks until they are fully typed, so
			// nothing here has to wait for them.
			StartCoroutine(WriteQuestions("It's Sickening, filled with pirates, monsters and hardships", "Fascinating, an intriguing assortment of inhabitants roam the land", "Unpleasant, a province filled with dire corners and unrelenting troubles.", delay_question/2f ));
			
			
			while(stage == 0){
				yield return new WaitForSeconds(0.5f);
			}

			yield return new WaitForSeconds (1f);
			
			StartCoroutine(Write("...", delay_question ));
			while(writing){
				yield return new WaitForSeconds(0.1f);
			}			
			
			
			StartCoroutine(Write("What is the most recent event that happened in the land?", delay_question ));
			while(writing){
				yield return new WaitForSeconds(1f);
			}
			
			StartCoroutine(WriteQuestions("A great war tore the populace apart", "A grand festival promoted brotherhood and harmony.", "A very rare comet flyby brought along bad omens.", delay_question/2f ));
			
			while(stage == 1){
				yield return new WaitForSeconds(0.5f);
			}

			yield return new WaitForSeconds (1f);
			StartCoroutine(Write("...", delay_question ));
			while(writing){
				yield return new WaitForSeconds(0.1f);
			}			
			
			
			StartCoroutine(Write("How do you remember your father?", delay_question ));
			while(writing){
				yield return new WaitForSeconds(1f);
			}
			
			StartCoroutine(WriteQuestions("He was a Brave Captain, his nickname was CURR´AGE", "He was a Lazy Alcoholic known as Horke the flatulent", "He was known to be a Cowardly Sailor that went by the name Poenpants", delay_question/2f ));
			
			while(stage == 2){
				yield return new WaitForSeconds(0.5f);
			}
			
			
			
			
			yield return new WaitForSeconds (1f);
			//Ask for Look
			
			StartCoroutine(Write("...", delay_question ));
			while(writing){
				yield return new WaitForSeconds(0.1f);
			}
			
			StartCoroutine(Write("Is that how you look?", delay_question ));
			while(writing){
				yield return new WaitForSeconds(1f);
			}
			
			// The first look is rolled before the confirm choices appear. Each "Change Look" click
			// rolls again through AnswerData.
			SetLook(true);

			
			StartCoroutine(WriteQuestions("Confirm", "Change Look", string.Empty, 0.03f ));
			
			while(stage == 3){
				yield return new WaitForSeconds(0.5f);
			}
			// After "Confirm", the preview gets SetLook's offset from `answer1` with 50 extra
			// units in y (50.25 instead of 0.25).
			GameObject look_preview = GameObject.Find ("ASK").gameObject;
			look_preview.transform.position = answer1.transform.position+new Vector3(0.54f,50.25f,-2.672597f);
			
			
			yield return new WaitForSeconds (0.5f);
			
			StartCoroutine(Write("...", delay_question ));
			while(writing){
				yield return new WaitForSeconds(0.1f);
			}
			
			// Neither this blank Write nor the choices after it are awaited, so clearing the text
			// and typing "Begin Game" overlap.
			StartCoroutine(Write(string.Empty, delay_question ));
			
			// Only slot 2 has text, so only button "2" is accepted, moving `stage` from 4 to 5.
			StartCoroutine(WriteQuestions(string.Empty, "Begin Game", string.Empty, delay_question ));
			
			while(stage == 4){
				yield return new WaitForSeconds(0.5f);
			}
			
			StartCoroutine(Write(string.Empty, 0.05f ));
		}
		
		
		yield return new WaitForSeconds(1);
		
		
		// Hides the panel with the same toggle that other sequences use to show it, then saves the
		// new game in its own coroutine.
		STATE.instance.story.Toggle();
		StartCoroutine(STATE.instance.SaveNewGame());
	}
	
	/// <summary>
	/// Rolls a random texture and a random HSV colour for each of five slots on the material of the
	/// object named "ASK". It stores each pick in the look fields, rolls a voice and a pitch, plays
	/// the voice and restarts the preview's scale tween. Integer Random.Range excludes the max, so
	/// every index falls in 0..Count-1. Each Equips list must be non-empty, because Range(0,0)
	/// returns 0 and indexing an empty list throws.
	/// </summary>
	void SetLook(bool initial)
	{
		GameObject look_preview = GameObject.Find ("ASK").gameObject;
		look_preview.transform.position = answer1.transform.position+new Vector3(0.54f,0.25f,-2.672597f);
		Material mat = look_preview.renderer.material;
		float min = 0.0f;
		float max = 1f;
		int index = UnityEngine.Random.Range(0,Engine.instance.Equips.Face.Count);
		mat.SetTexture("_Face",Engine.instance.Equips.Face[index]);
		// Hue, saturation and value are each drawn independently from 0 to 1, so any colour is
		// possible, including black.
		ColorHSV c = new ColorHSV(UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max));
		Color new_color = c.ToColor();
		mat.SetColor("_FaceColor",new_color);
		
		face = index;
		face2 = new_color;
		
		index = UnityEngine.Random.Range(0,Engine.instance.Equips.Hair.Count);
		mat.SetTexture("_Hair",Engine.instance.Equips.Hair[index]);
		c = new ColorHSV(UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max));
		new_color = c.ToColor();
		mat.SetColor("_HairColor",new_color);
		hair = index;
		hair2 = new_color;
		
		index = UnityEngine.Random.Range(0,Engine.instance.Equips.Shirt.Count);
		mat.SetTexture("_Shirt",Engine.instance.Equips.Shirt[index]);
		c = new ColorHSV(UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max));
		new_color = c.ToColor();
		mat.SetColor("_ShirtColor",new_color);
		shirt = index;
		shirt2 = new_color;
		
		index = UnityEngine.Random.Range(0,Engine.instance.Equips.Jacket.Count);
		mat.SetTexture("_Jacket",Engine.instance.Equips.Jacket[index]);
		c = new ColorHSV(UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max));
		new_color = c.ToColor();
		mat.SetColor("_JacketColor",new_color);
		jacket = index;
		jacket2 = new_color;
		
		index = UnityEngine.Random.Range(0,Engine.instance.Equips.Acc1.Count);
		mat.SetTexture("_Acc",Engine.instance.Equips.Acc1[index]);
		c = new ColorHSV(UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max),UnityEngine.Random.Range(min,max));
		new_color = c.ToColor();
		mat.SetColor("_AccColor",new_color);
		acc = index;
		acc2 = new_color;
		
		// The integer range excludes 10, so the clip name is "voice1" to "voice9". The pitch is a
		// float from 0.9 to 2.1.
		voice = "voice"+UnityEngine.Random.Range(1,10);
		pitch = UnityEngine.Random.Range(0.9f,2.1f);
		
		SFX.instance.PlaySound2(voice, false, Vector3.zero,pitch);
		
		// Reset before Play makes every reroll replay the scale animation from its start, not from
		// wherever the last one stopped.
		look_preview.GetComponent<TweenScale>().Reset();
		look_preview.GetComponent<TweenScale>().Play(true);
	}
	
	/// <summary>
	/// Shows the panel by moving every story anchor to x 0 and fading in. It then positions the
	/// ship from the first sail-path entry and types a random departure line naming the
	/// destination. At the end it fades back and moves the anchors to x 1000.
	/// </summary>
	public IEnumerator StartSailBegin() {
		foreach(GameObject go in STATE.instance.StoryAnchors){
			go.transform.localPosition = new Vector3(0,go.transform.localPosition.y,go.transform.localPosition.z);
		}

		STATE.instance.FaderTweener.from = 0;
		STATE.instance.FaderTweener.to = 1;
		STATE.instance.FaderTweener.Play(true);
		
		
		STATE.instance.story.Toggle();
		
		stage = 0;
		writing = false;
		writingquestions = false;
		
		bool writestory = true;
		
		if(writestory){
		yield return new WaitForSeconds (1.0f);
		// Path entries are "x_y" strings. For example, "12_7" sets X=12 and Y=7. An entry with
		// either part equal to 0, such as "0_5", leaves X and Y unchanged.
		string[] splitted =  Simulation.instance.SAIL_PATH[0].Split(new char[]{'_'});
		if(float.Parse(splitted[0])!=0&&float.Parse(splitted[1])!=0){
			Simulation.instance.X = float.Parse(splitted[0]);
			Simulation.instance.Y = float.Parse(splitted[1]);
		}
		IslandGenerator.instance.SailToArea((int)Simulation.instance.X,(int)Simulation.instance.Y);
		
		StartCoroutine(Write("...", 0.2f ));
				
			while(writing){
				yield return new WaitForSeconds(0.5f);
			}			
			
			// The row is read before the index check below, so RawIslandData must have a row at
			// index 0 even when the name is then replaced.
			string _name = IslandGenerator.instance.RawIslandData[IslandGenerator.instance.DestinationIndex((int)Simulation.instance.SAIL_x,(int)Simulation.instance.SAIL_y)][0];
			int _index = IslandGenerator.instance.DestinationIndex((int)Simulation.instance.SAIL_x,(int)Simulation.instance.SAIL_y);
			if(_index == 0){
				_name = "Encounter";
			}
			// Each template in STORY_StartSail may contain "(A)", which is replaced with the
			// destination name or with "Encounter".
			string message = Engine.instance.LIBRARY.STORY_StartSail[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.STORY_StartSail.Count)].Replace("(A)",_name);
			
			StartCoroutine(Write(message, 0.03f ));
			
			while(writing){
				yield return new WaitForSeconds(1f);
			}
		}

		yield return new WaitForSeconds(1);
		
		StartCoroutine(Write(string.Empty, 0.2f ));
		
		// Play(false) runs the fader backward, undoing the fade-in started at the top of this
		// method.
		STATE.instance.FaderTweener.from = 0;
		STATE.instance.FaderTweener.to = 1;
		STATE.instance.FaderTweener.Play(false);
		
		
		STATE.instance.story.Toggle();
			foreach(GameObject go in STATE.instance.StoryAnchors){
				go.transform.localPosition = new Vector3(1000,go.transform.localPosition.y,go.transform.localPosition.z);
			}
	}
	
	/// <summary>
	/// Ends a voyage with the same show, type and hide pattern as StartSailBegin. It moves the ship
	/// to the stored destination, clears the sailing state and then types a random arrival line.
	/// </summary>
	public IEnumerator StartSailEnd() {
		foreach(GameObject go in STATE.instance.StoryAnchors){
			go.transform.localPosition = new Vector3(0,go.transform.localPosition.y,go.transform.localPosition.z);
		}
		STATE.instance.FaderTweener.from = 0;
		STATE.instance.FaderTweener.to = 1;
		STATE.instance.FaderTweener.Play(true);
		
		
		STATE.instance.story.Toggle();
		
		stage = 0;
		writing = false;
		writingquestions = false;

		bool writestory = true;
		
		if (writestory) {
			yield return new WaitForSeconds (1.0f);
			
			
			string[] splitted =  Simulation.instance.SAIL_PATH[Simulation.instance.SAIL_PATH.Count-1].Split(new char[]{'_'});
			// X and Y must be copied from SAIL_x and SAIL_y before those are zeroed below.
			// Otherwise the ship would be placed at 0,0 and the arrival name would be read for
			// that cell.
			Simulation.instance.X = Simulation.instance.SAIL_x;
			Simulation.instance.Y = Simulation.instance.SAIL_y;
			IslandGenerator.instance.SailToArea((int)Simulation.instance.X,(int)Simulation.instance.Y);

			Simulation.instance.SAILING = 0;
			Simulation.instance.SAIL_x = 0;
			Simulation.instance.SAIL_y = 0;
			
			StartCoroutine(Write("...", 0.3f ));
			
			while(writing){
				yield return new WaitForSeconds(0.5f);
			}			
			
			string _name = IslandGenerator.instance.RawIslandData[IslandGenerator.instance.DestinationIndex((int)Simulation.instance.X,(int)Simulation.instance.Y)][0];
			// The name lookup uses the X and Y just set, because SAIL_x and SAIL_y are already 0
			// at this point.
			string message = Engine.instance.LIBRARY.STORY_EndSail[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.STORY_EndSail.Count)].Replace("(A)",_name);
			
			StartCoroutine(Write(message, 0.06f ));
			
			while(writing){
				yield return new WaitForSeconds(1f);
			}
		}
		
		yield return new WaitForSeconds(1);
		
		StartCoroutine(Write(string.Empty, 0.3f ));
		
		STATE.instance.FaderTweener.from = 0;
		STATE.instance.FaderTweener.to = 1;
		STATE.instance.FaderTweener.Play(false);
		
		
		STATE.instance.story.Toggle();
			foreach(GameObject go in STATE.instance.StoryAnchors){
				go.transform.localPosition = new Vector3(1000,go.transform.localPosition.y,go.transform.localPosition.z);
			}
	}
	/// <summary>
	/// Asks ShipLibrary to create a ship with argument -1 and then waits one second, so callers can
	/// yield on it.
	/// </summary>
	public IEnumerator CreateShip() {
		ShipLibrary.instance.CreateShip(-1);
		
		yield return new WaitForSeconds(1);
	}
	
	/// <summary>
	/// Event IDs rolled by PirateStoryLogic, each with the same chance. The attack event 1000 is
	/// not here and is reached only when PirateStory is passed it.
	/// </summary>
	int[] EVENTS = new int[]{0, 1, 2, 3, 4, 5, 6, 7};
	
	/// <summary>
	/// Parallel to EVENTS. The chosen pirate must pass HasAbility with the entry at the event's
	/// position, or the pick is discarded and the loop rolls again.
	/// </summary>
	string[] EVENTS_TRAITS = new string[]{string.Empty, string.Empty, string.Empty, string.Empty, "Alcoholic", "Thief",string.Empty,"Lier"};
	
	/// <summary>
	/// -1 means the next PirateStoryLogic call rolls a new event. Any other value is the event in
	/// progress.
	/// </summary>
	int EVENT_ID = -1;
	int EVENT_PIRATE_A = 0;
	string EVENT_PIRATE_NAME_A = string.Empty;
	/// <summary>
	/// Its meaning depends on the event: gold asked or stolen, a class index, or a rum count. It is
	/// rolled partly at selection and partly when the prompt is written.
	/// </summary>
	int EVENT_DATA = 0;
	
	/// <summary>
	/// Serves three calls from PirateStory, chosen by the arguments. With answer 0 and questions
	/// false, it writes the prompt and rolls EVENT_DATA. With answer 0 and questions true, it
	/// writes the choices. With answer above 0, it applies the outcome. Event selection happens on
	/// whichever call first finds EVENT_ID at -1.
	/// </summary>
	public void PirateStoryLogic(bool questions, int answer){
		
		List<int> indexes = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexes(0);
		
		if(EVENT_ID == -1){
			int picked_event = -1;
			
			// The loop rolls an event and a pirate together until the pair passes every check and
			// the event differs from `old_event`, so the same event never runs twice in a row. If
			// `indexes` is empty, Range(0,0) returns 0 and the indexing throws.
			while(old_event == picked_event || picked_event == -1){
				//Pick a random event
				picked_event = EVENTS[UnityEngine.Random.Range(0,EVENTS.Length)];
				//Pick a random pirate
				EVENT_PIRATE_A = indexes[UnityEngine.Random.Range(0,indexes.Count)];
				EVENT_PIRATE_NAME_A = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].name;
				
				if(Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.HasAbility(EVENTS_TRAITS[picked_event])){
					if(picked_event == 4){
						// Event 4 needs a non-zero count from GetPassiveItemAmount(14). That count
						// stays in EVENT_DATA and becomes the upper bound of the amount demanded
						// in the prompt.
						EVENT_DATA = Engine.instance.OurShipDATA.SIM_LOGIC.GetPassiveItemAmount(14);
						if(EVENT_DATA == 0){
							picked_event = -1;
						}
					}
					else if(picked_event == 5){
						// For event 5, the theft is taken from the gold as soon as the event is
						// picked, and only if the ship can afford it and it is not the last event.
						EVENT_DATA = UnityEngine.Random.Range(200,800);
						if(Engine.instance.OurShipDATA.GOLD >= EVENT_DATA && old_event != picked_event){
							Engine.instance.OurShipDATA.GOLD -= EVENT_DATA;
						}else{
							picked_event = -1;
						}
					}
					else if(picked_event == 6 && Simulation.instance.CRAP_COUNT < 2){
						picked_event = -1;
					}
				}else{
					picked_event = -1;
				}
			}
			
			EVENT_ID = picked_event;
			// Remembered across calls so that the next selection can exclude it.
			old_event = picked_event;
		}
		
		Debug.Log("PirateStory:"+EVENT_ID+" "+questions+" "+answer);
		
		//main logic
		
		//Answered
		if(answer > 0){
			if(EVENT_ID == 0)
			{
				//pirate wants gold
				if(answer == 3 || Engine.instance.OurShipDATA.GOLD >= EVENT_DATA == false)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE -= EVENT_DATA*1.5f;
				}
				else if(answer == 2){
					StartCoroutine(Write(Engine.instance.LIBRARY.AgreeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.AgreeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE += EVENT_DATA;
					Engine.instance.OurShipDATA.GOLD -= EVENT_DATA;
				}
			}
			
			if(EVENT_ID == 1)
			{
				
				// A refusal costs three times the amount, so 20 gives -60 morale. Agreeing raises
				// the salary by 20 and takes 20 gold once.
				if(answer == 3 || Engine.instance.OurShipDATA.GOLD >= EVENT_DATA == false)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE -= EVENT_DATA*3;
				}
				else if(answer == 2){
					StartCoroutine(Write(Engine.instance.LIBRARY.AgreeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.AgreeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.SALARY += EVENT_DATA;
					Engine.instance.OurShipDATA.GOLD -= EVENT_DATA;
				}
			}
			
			if(EVENT_ID == 2)
			{
				// Refusing costs 120 morale and calls SetPassiveItemAmount(13, 1). Letting him
				// keep it adds 250 morale and removes the 5 to 29 gold rolled with the prompt,
				// without a gold check.
				if(answer == 3)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE-=120;
					Engine.instance.OurShipDATA.SIM_LOGIC.SetPassiveItemAmount(13,1);
				}
				else if(answer == 2){
					StartCoroutine(Write(Engine.instance.LIBRARY.AgreeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.AgreeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE += 250;
					Engine.instance.OurShipDATA.GOLD -= EVENT_DATA;
				}
			}
			
			if(EVENT_ID == 3)
			{
				// Agreeing passes the class index rolled with the prompt (2 to 8) to SetGroup, so
				// the crew member gets the same class that the prompt named through ClassNames.
				if(answer == 3)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
				}
				else if(answer == 2){
					StartCoroutine(Write(Engine.instance.LIBRARY.AgreeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.AgreeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].SetGroup(EVENT_DATA);
				}
			}
			
			if(EVENT_ID == 4)
			{
				// Agreeing passes the negated rum count to SetPassiveItemAmount(13, ...).
				if(answer == 3)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE-=500;
				}
				else if(answer == 2){
					StartCoroutine(Write(Engine.instance.LIBRARY.AgreeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.AgreeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.SIM_LOGIC.SetPassiveItemAmount(13,-EVENT_DATA);
				}
			}
			
			if(EVENT_ID == 5)
			{
				// By now EVENT_DATA is the reduced amount set after the prompt. For example, 500
				// stolen divided by 4.0 leaves 125: "Negotiate" (choice 3) returns 125 gold, while
				// "Assault" (choice 2) sets the pirate's morale to 0.
				if(answer == 3)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.GOLD += EVENT_DATA ;
				}
				else if(answer == 2){
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE=0;
				}
			}
			if(EVENT_ID == 6)
			{
				// Only choice 2 exists for this event. It shows a negative message and costs 50
				// morale.
				if(answer == 2)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE-=50;
				}
			}
			
			if(EVENT_ID == 7)
			{
				// Paying needs gold at least equal to the salary. Otherwise, choosing 1 falls
				// through to the lie branch below, which lowers the pirate's morale and the morale
				// of every team-0 crew member except the captain.
				if(answer == 1 && Engine.instance.OurShipDATA.GOLD >= Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.SALARY)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.AgreeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.AgreeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE=Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE_MAX;
					Engine.instance.OurShipDATA.GOLD -= (int)Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.SALARY;
				}else if(answer == 3)
				{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE=0;
				}
				else{
					StartCoroutine(Write(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0,Engine.instance.LIBRARY.NegativeMessages.Count)], 0.01f ));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE-=UnityEngine.Random.Range(40,100);
					
					for (int i = 0; i < indexes.Count; i++) {
						Engine.instance.OurShipDATA.Crew[indexes[i]].STATS.MORALE-=UnityEngine.Random.Range(40,100);
					}
				}
			}
			
			// Reached only when PirateStory receives 1000. Fighting or failing to flee stops
			// sailing, copies the pending encounter ID and starts the battle through
			// STATE.instance.Encounter(-1).
			if(EVENT_ID == 1000)
			{
				if(answer == 2){
					StartCoroutine(Write("Lets kill them!", 0.01f ));
					Simulation.instance.SAILING = 0;
					
					ShipLibrary.instance.SHIP_ENCOUNTER_ID = ShipLibrary.instance.temp_ship_encounter_id;
					STATE.instance.Encounter(-1);
				}
				else if(answer == 3)
				{
					// Range(0,10) gives 0 to 9, so 3 of 10 values pass, a 30% chance. Escape also
					// needs SAILING to be below the number of path entries.
					if(UnityEngine.Random.Range(0,10) < 3 && Simulation.instance.SAILING<Simulation.instance.SAIL_PATH.Count){
						StartCoroutine(Write("We avoided the battle!", 0.01f ));
					}else{
						StartCoroutine(Write("We failed to flee!", 0.01f ));
						Simulation.instance.SAILING = 0;
						
						ShipLibrary.instance.SHIP_ENCOUNTER_ID = ShipLibrary.instance.temp_ship_encounter_id;
						STATE.instance.Encounter(-1);
					}
				}
			}
			
		}else {
			//Question Write
			if(questions == false){
				if(EVENT_ID == 0)
				{
					EVENT_DATA = UnityEngine.Random.Range(10,60);
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" is asking for a "+EVENT_DATA.ToString()+" gold!", 0.01f ));
				}
				
				if(EVENT_ID == 1)
				{
					EVENT_DATA = UnityEngine.Random.Range(5,30);
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" is asking for a "+EVENT_DATA.ToString()+" gold salary increase!", 0.01f ));
				}
				
				if(EVENT_ID == 2)
				{
					EVENT_DATA = UnityEngine.Random.Range(5,30);
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" found a bottle of rum and wants to keep it!", 0.01f ));
				}
				
				if(EVENT_ID == 3)
				{
					EVENT_DATA = UnityEngine.Random.Range(2,9);
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" thinks he can become a good "+Engine.instance.ClassNames[EVENT_DATA]+"!", 0.01f ));
				}
				
				if(EVENT_ID == 4)
				{
					// Rolls from 1 up to one less than the rum stock found at selection. For
					// example, a stock of 5 gives 1 to 4. A stock of 1 gives Range(1,1), which
					// returns 1.
					EVENT_DATA = UnityEngine.Random.Range(1,EVENT_DATA);
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" is accusing you of not sharing rum and wants "+EVENT_DATA.ToString()+" bottles of rum right now!", 0.01f ));
				}
				
				if(EVENT_ID == 5)
				{
					// The prompt shows the full amount already taken at selection. The line after
					// it divides that amount by a random 1 to 10 and truncates, and the result is
					// what "Negotiate" offers and returns.
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" stole "+EVENT_DATA.ToString()+" gold and refuses to give it back, as a captain you have to react!", 0.01f ));
					EVENT_DATA = (int)(EVENT_DATA/UnityEngine.Random.Range(1f,10f));
				}
				
				if(EVENT_ID == 6)
				{
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" is complaining that there is too much crap on the boat!", 0.01f ));
				}
				
				if(EVENT_ID == 7)
				{
					StartCoroutine(Write(EVENT_PIRATE_NAME_A+" is claiming you havent paid his salary ("+Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.SALARY+"G)! Pay dues or he will spread lies!", 0.01f ));
					
				}
				
				if(EVENT_ID == 1000)
				{
					EVENT_DATA = UnityEngine.Random.Range(10,60);
					StartCoroutine(Write("We are under attack! What are we going to do captain?", 0.01f ));
				}
				
				
			}else {
				//Answer Write
				
				if(EVENT_ID == 0)
				{
					StartCoroutine(WriteQuestions(string.Empty, "Give "+EVENT_DATA.ToString()+" gold", "Refuse", 0.01f ));
				}
				
				if(EVENT_ID == 1)
				{
					StartCoroutine(WriteQuestions(string.Empty, "Give "+EVENT_DATA.ToString()+" gold", "Refuse", 0.01f ));
				}
				
				if(EVENT_ID == 2)
				{
					StartCoroutine(WriteQuestions(string.Empty, "Let him keep it", "Take it away from him", 0.01f ));
				}
				
				if(EVENT_ID == 3)
				{
					StartCoroutine(WriteQuestions(string.Empty, "Let him change profession", "Refuse", 0.01f ));
				}
				
				if(EVENT_ID == 4)
				{
					StartCoroutine(WriteQuestions(string.Empty, "Give "+EVENT_DATA.ToString()+" bottles of rum", "Refuse", 0.01f ));
				}
				
				if(EVENT_ID == 5)
				{
					StartCoroutine(WriteQuestions(string.Empty, "Assault "+EVENT_PIRATE_NAME_A+" and kill him!", "Negotiate ("+EVENT_DATA+" gold back)", 0.01f ));
					
				}
				
				if(EVENT_ID == 6)
				{
					StartCoroutine(WriteQuestions(string.Empty, "I understand your concern!", string.Empty, 0.01f ));
				}
				
				if(EVENT_ID == 7)
				{
					StartCoroutine(WriteQuestions("Pay salary", "Ignore!","Assault "+EVENT_PIRATE_NAME_A+" and kill him!", 0.01f ));
				}
				
				if(EVENT_ID == 1000)
				{
					StartCoroutine(WriteQuestions(string.Empty, "Attack Enemy!","Flee!", 0.01f ));
				}
			}
			
		}
		
	}
	
	
	/// <summary>
	/// 0 means no choice yet, and 1 to 3 is the button pressed. PirateStory resets it to 0 before
	/// each event and waits on it twice.
	/// </summary>
	int pirate_answer = 0;
	internal string voice = string.Empty;
	
	/// <summary>
	/// Last event picked. It starts at -1, so no event is excluded on the first selection.
	/// </summary>
	int old_event = -1;
	
	/// <summary>
	/// Runs one crew event. An enc of -1 picks a random event, and any other value forces that
	/// event ID. The sequence is: prompt, choices, wait for `pirate_answer`, outcome, "Close", then wait
	/// for `pirate_answer` to go back to 0.
	/// </summary>
	public IEnumerator PirateStory(int enc) {
		storymode = "pirate";

		foreach(GameObject go in STATE.instance.StoryAnchors){
			go.transform.localPosition = new Vector3(0,go.transform.localPosition.y,go.transform.localPosition.z);
		}
		STATE.instance.FaderTweener.from = 0;
		STATE.instance.FaderTweener.to = 1;
		STATE.instance.FaderTweener.Play(true);
		
		
		STATE.instance.story.Toggle();
		
		yield return new WaitForSeconds (1f);
		
		stage = 0;
		writing = false;
		writingquestions = false;
		
		bool writestory = true;
		pirate_answer = 0;
		
		if(writestory)
		{
			//Write
			yield return new WaitForSeconds (0.1f);
			
			// -1 clears EVENT_ID so that PirateStoryLogic rolls an event. A forced ID skips
			// selection, so the pirate and amount fields keep their values from the previous
			// event.
			if(enc == -1){
				EVENT_ID = -1;
			}else{
				if(enc == 1000){
					// Integer Random.Range returns min when max equals min, so this stays 1000.
					enc = UnityEngine.Random.Range(1000,1000);
				}
				EVENT_ID = enc;
			}
			
			StartCoroutine(Write("...", 0.1f ));
			while(writing){
				yield return new WaitForSeconds(0.2f);
			}
			
			// `pirate_answer` is 0 here, so this call writes the prompt, and the next one writes
			// the choices once the prompt is typed.
			PirateStoryLogic(false,pirate_answer);
			while(writing){ yield return new WaitForSeconds(1f); }
			PirateStoryLogic(true,pirate_answer);
			
			while(pirate_answer == 0){
				yield return new WaitForSeconds(0.5f);
			}
			
			StartCoroutine(Write("...", 0.01f ));
			
			while(writing){
				yield return new WaitForSeconds(0.2f);
			}
			
			// `pirate_answer` now holds the pressed button, so this call applies the outcome instead of
			// writing a prompt.
			PirateStoryLogic(false,pirate_answer);
			
			while(writing){
				yield return new WaitForSeconds(0.2f);
			}
			
			// Clicking "Close" makes Answer set `pirate_answer` back to 0, which ends the wait
			// just below.
			StartCoroutine(WriteQuestions(string.Empty, "Close", string.Empty, 0.01f ));
			
			while(pirate_answer != 0){
				yield return new WaitForSeconds(0.5f);
			}
			
			StartCoroutine(Write("...", 0.01f ));
			
			while(writing){
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		
		yield return new WaitForSeconds(0.25f);
		
		// Same close-down as the sail sequences: a blank line, the fade reversed, the panel
		// toggled and the anchors moved back to x 1000.
		StartCoroutine(Write(string.Empty, 0.1f ));
		
		STATE.instance.FaderTweener.from = 0;
		STATE.instance.FaderTweener.to = 1;
		STATE.instance.FaderTweener.Play(false);
		
		
		STATE.instance.story.Toggle();
		
		foreach(GameObject go in STATE.instance.StoryAnchors){
			go.transform.localPosition = new Vector3(1000,go.transform.localPosition.y,go.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Waits one second and then starts CreateShip without waiting for it.
	/// </summary>
	public IEnumerator StartEncounter(int enc) {
		
		yield return new WaitForSeconds(1);
		StartCoroutine(CreateShip());
	}
	
	/// <summary>
	/// Clears `label`, waits 0.5 s and appends one character per `delay`, playing "click" at pitch
	/// 3 each time. For example, "..." at 0.1 takes about 0.5 + 3*0.1 = 0.8 s. `writing` is shared,
	/// so when two Writes overlap, the first to finish sets it false.
	/// </summary>
	IEnumerator Write(string word, float delay) {
		
		if(label.enabled){
			writing = true;
			label.text = string.Empty;
			yield return new WaitForSeconds (0.5f);
			for (int i = 0; i < word.Length; i++) {
				label.text+=word[i].ToString();
				SFX.instance.PlaySound2("click", false, Vector3.zero, 3f);
				yield return new WaitForSeconds (delay);
			}
		}
		writing = false;
	}
	
	/// <summary>
	/// Emptying the three labels also disables their buttons, because Answer drops clicks on empty
	/// slots.
	/// </summary>
	private void ClearQuestions(){
		answer1.text = string.Empty;
		answer2.text = string.Empty;
		answer3.text = string.Empty;
	}
	
	/// <summary>
	/// Types the three choices one after another at the same delay, playing "click" at pitch 4. An
	/// empty string skips its slot, which leaves that button inactive. `writingquestions` stays
	/// true for the whole run, so Answer accepts nothing until all three slots are done.
	/// </summary>
	IEnumerator WriteQuestions(string word, string word2, string word3, float delay) {
		writingquestions = true;
		answer1.text = string.Empty;
		answer2.text = string.Empty;
		answer3.text = string.Empty;
		for (int i = 0; i < word.Length; i++) {
			answer1.text+=word[i].ToString();
			SFX.instance.PlaySound2("click", false, Vector3.zero, 4f);
			yield return new WaitForSeconds (delay);
		}
		
		for (int i = 0; i < word2.Length; i++) {
			answer2.text+=word2[i].ToString();
			SFX.instance.PlaySound2("click", false, Vector3.zero, 4f);
			yield return new WaitForSeconds (delay);
		}
		
		for (int i = 0; i < word3.Length; i++) {
			answer3.text+=word3[i].ToString();
			SFX.instance.PlaySound2("click", false, Vector3.zero, 4f);
			yield return new WaitForSeconds (delay);
		}
		writingquestions = false;
	}
}
