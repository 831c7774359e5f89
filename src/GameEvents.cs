/*
 * Relays game-wide signals between components through static events, so publishers and listeners
 * never reference each other. A listener adds a handler with += and removes it with -=, and each
 * Send method runs every handler currently attached, synchronously and on the caller's thread.
 * Because the events are static, handlers stay attached across scenes until they are removed.
 * SendDrawGuessEvent is the one sender that does work of its own: it turns a JSON string of
 * guesses into DrawingGuess objects and renames some labels before passing them on.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using Newtonsoft.Json;

public class GameEvents
{
	/// <summary>
	/// These delegate types back the events declared further down. All of them take no arguments
	/// except RobotSaysDelegate, which carries the guessed word.
	/// </summary>
	public delegate void GameOverDelegate();          
	public delegate void RestartDelegate();    
	public delegate void TriggerSkipWordDelegate();
	public delegate void NextWordStartedDelegate();        
	public delegate void CorrectGuessDelegate();    
	public delegate void IncorrectGuessDelegate(); 
	public delegate void GameStartedDelegate();
	public delegate void RobotSaysDelegate(string guess);
	public delegate void LevelCompleteDelegate();
	public delegate void SkipPressedDelegate();
	public delegate void ClearPressedDelegate();
	public delegate void ClearRibbonDelegate();

	public static event Action StartedStroke;
	public static void SendStartedStrokeEvent()
	{
		// The null check matters because a field-like event with no handlers is null, and invoking
		// it directly would throw a NullReferenceException; the other Send methods use the same
		// guard.
		if (StartedStroke != null) { StartedStroke(); }
	}

	public static event Action FinishedStroke;
	public static void SendFinishedStrokeEvent()
	{
		if (FinishedStroke != null) { FinishedStroke(); }
	}

	public static event Action<int> PlayerScoreGiven;
	public static void SendPlayerScoreGiven(int score)
	{
		// The score is forwarded as given; no range or sign is checked here.
		if (PlayerScoreGiven != null) { PlayerScoreGiven(score); }
	}

	public static event Action<CustomerManager.DIALOG_TYPE, string> ChangedEvaluation;
	public static void SendChangedEvaluationEvent(CustomerManager.DIALOG_TYPE evaluation, string guess)
	{
		if (ChangedEvaluation != null) { ChangedEvaluation(evaluation, guess); }
	}

	public static event Action<int, bool> ChangedOffer;
	public static void SendChangedOfferEvent(int newPrice, bool perfect)
	{
		if (ChangedOffer != null) { ChangedOffer(newPrice, perfect); }
	}

	public static event Action CustomerFinishedgreetings;
	public static void SendCustomerGreetingsEvent()
	{
		if (CustomerFinishedgreetings != null) { CustomerFinishedgreetings(); }
	}

	public static event Action CustomerFinishedFarewell;
	public static void SendCustomerFinishedFarewellEvent()
	{
		if (CustomerFinishedFarewell != null) { CustomerFinishedFarewell(); }
	}

	public static event Action PicturePurchased;
	public static void SendPicturePurchasedEvent()
	{
		if (PicturePurchased != null) { PicturePurchased(); }
	}

	public static event Action LoadFinished;
	public static void SendLoadFinished()
	{
		if (LoadFinished != null) { LoadFinished(); }
	}

	// Draw Guessing
	public static event Action<List<DrawingGuess>> DrawGuess;
	/// <summary>
	/// drawGuesses must be a JSON array whose items map onto DrawingGuess. It is parsed only when
	/// some handler is attached, so with no listeners the string is never read and bad JSON raises
	/// no error.
	/// </summary>
	public static void SendDrawGuessEvent(string drawGuesses) {
		if (DrawGuess != null) { 
			List<DrawingGuess> guesses = JsonConvert.DeserializeObject<List<DrawingGuess>>(drawGuesses);
			foreach (DrawingGuess drawGuess in guesses) {
				// Certain classifier labels are renamed to the word the game uses, and any other
				// label is left as it is. "van" and "pickup truck" both become "truck", so the
				// list can hold two entries with the same name but different probabilities.
				switch (drawGuess.name) {
					case "birthday cake":
						drawGuess.name = "cake";
						break;
					case "face":
						drawGuess.name = "smiley face";
						break;
					case "coffee cup":
						drawGuess.name = "cup";
						break;
					case "hurricane":
						drawGuess.name = "tornado";
						break;
					case "van":
						drawGuess.name = "truck";
						break;
					case "pickup truck":
						drawGuess.name = "truck";
						break;
				}
			}
			// Handlers receive the renamed list in its original order, not sorted by probability,
			// so each listener picks the best guess itself.
			DrawGuess(guesses);
			
		}
	}

	// Begin Drawing
	public static event Action<bool> EnableDrawing;
	public static void SendEnableDrawingEvent(bool enableDrawing) {
		if (EnableDrawing != null) {
			EnableDrawing(enableDrawing);
		}
	}

	// Level Complete
	public static event LevelCompleteDelegate LevelComplete;
	public static void SendLevelComplete()
	{
		if (LevelComplete != null) { LevelComplete(); }
	}

	// GameOver
	public static event GameOverDelegate GameOver;
	public static void SendGameOver()
	{
		if (GameOver != null) {GameOver();}
	}
	
	// RestartGame
	public static event RestartDelegate RestartGame;
	public static void SendRestartGame()
	{
		if (RestartGame != null) {RestartGame();}
	}

	// GameStarted
	public static event GameStartedDelegate GameStarted;

	public static void SendGameStarted()
	{
		if (GameStarted != null) { GameStarted(); }
	}

	public static event TriggerSkipWordDelegate TriggerSkipWord;

	/// <summary>
	/// Despite its name, this method raises TriggerSkipWord; there is no separate "started" event.
	/// </summary>
	public static void SendTriggerSkipWordStarted()
	{
		if (TriggerSkipWord != null) { TriggerSkipWord(); }
	}

	// NextWordStarted
	public static event NextWordStartedDelegate NextWordStarted;

	public static void SendNextWordStartedStarted()
	{
		if (NextWordStarted != null) { NextWordStarted(); }
	}

	// RobotSays
	public static event RobotSaysDelegate RobotSays;

	/// <summary>
	/// The guess is forwarded as given; GameManager raises this event with the name of its most
	/// probable drawing guess.
	/// </summary>
	public static void SendRobotSaysStarted(string guess)
	{
		if (RobotSays != null) { RobotSays(guess); }
	}
  
	// Correct Guess
	public static event CorrectGuessDelegate CorrectGuess;

	public static void SendCorrectGuessEvent()
	{
		if (CorrectGuess != null) { CorrectGuess(); }
	}
	
	// Incorrect Guess
	public static event IncorrectGuessDelegate IncorrectGuess;

	public static void SendIncorrectGuessEvent()
	{
		if (IncorrectGuess != null) { IncorrectGuess(); }
	}

	// Skip Pressed
	public static event SkipPressedDelegate SkipPressed;

	public static void SendSkipPressed()
	{
		if (SkipPressed != null) { SkipPressed(); }
	}

	// Clear Pressed
	public static event ClearPressedDelegate ClearPressed;

	public static void SendClearPressed()
	{
		if (ClearPressed != null) { ClearPressed(); }
	}
  
	// EraseRibbon
	public static event ClearRibbonDelegate ClearRibbon;
	
	public static void SendClearRibbon() {
		if (ClearRibbon != null) {ClearRibbon();}
	}
}
