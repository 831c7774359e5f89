/*
 * Acts as a scene singleton that sets up the drawing classifier and turns its guesses into spoken
 * words. Awake stores the instance, loads the model and class list from Android assets, sets the
 * test groups and subscribes to DrawGuess; OnDestroy unsubscribes so the static event keeps no
 * reference to a destroyed object.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

using Evrario;
using TensorFlow;

public class GameManager : MonoBehaviour
{
		private static GameManager s_instance;
		public static GameManager Instance { get { return s_instance; } }
		int m_gallerySize;
		
		void Awake ()
		{
				s_instance = this;

				TensorModel.loadModel("file:///android_asset/quickdraw_frozen_long_blacklist_strip_transformed.pb", "file:///android_asset/classes.txt");

				ClientAB.Instance.SetGroups(FTUEAB.GROUPS);
				GameEvents.DrawGuess += HandleDrawGuess;
		}

		void OnDestroy ()
		{
				GameEvents.DrawGuess -= HandleDrawGuess;
		}

		// The model's likeliest guess is what the robot says.
		void HandleDrawGuess (List<DrawingGuess> guesses)
		{
				if (guesses.Count > 0) {
						// OrderByDescending is a stable sort, so when probabilities tie, the
						// earlier entry wins. For example, [cup 0.4, truck 0.7] makes the robot
						// say "truck".
						GameEvents.SendRobotSaysStarted(guesses.OrderByDescending(g => g.prob).First().name);
				}
		}

    // Start is called before the first frame update
    void Start()
    {
       
    }

}
