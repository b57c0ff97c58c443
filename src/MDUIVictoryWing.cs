/*
 * Plays a victory animation on the real-time clock, so timeScale does not affect it.
 * PlayWingAniamtion shows the object, hides every wing tween, restarts the scale tween, plays a
 * sound and records the start time. Update then starts each wing once its startTime offset has
 * passed and goes idle after all of them have started.
 */
using System;
using UnityEngine;

public class MDUIVictoryWing : MonoBehaviour {

    [Serializable]
    public class tagWingInfo {

        public float startTime;
        /// <summary>
        /// Runtime-only flag, reset on each play and not saved with the inspector data.
        /// </summary>
        [NonSerialized]
        public bool started;
        public UITweener tweenObject;
    }

    public tagWingInfo[] wingInfos;
    public TweenScale tweenScale;
    /// <summary>
    /// A value of -1 means idle; otherwise it holds the real time when the current play began.
    /// </summary>
    float _startTime = -1;
    
    //---------------------------------------------------------------------------------------------------
    void Start() {

    }

    //---------------------------------------------------------------------------------------------------
    void Update() {

        if (_startTime != -1) {

            // A wing started in this frame still counts as pending, so the reset to -1 happens one
            // frame after the last wing starts. An empty array resets on the first frame.
            bool bAllStarted = true;

            foreach (var wingInfo in wingInfos) {

                if (!wingInfo.started ) {

                    bAllStarted = false;

                    // Example: with startTime 0.5 and a play begun at 10.0, the wing starts on the
                    // first frame after real time 10.5.
                    if (wingInfo.startTime + _startTime < Time.realtimeSinceStartup) {

                        wingInfo.tweenObject.gameObject.SetActive(true);
                        wingInfo.tweenObject.Reset();
                        wingInfo.tweenObject.Play(true);
                        wingInfo.started = true;
                    }
                }
            }

            if(bAllStarted) {

                _startTime = -1;
            }
        }
    }

    //---------------------------------------------------------------------------------------------------
    public void PlayWingAniamtion() {

        _startTime = Time.realtimeSinceStartup;
        gameObject.SetActive(true);

        foreach (var wingInfo in wingInfos) {

            wingInfo.tweenObject.gameObject.SetActive(false);
            wingInfo.started = false;
        }

        tweenScale.Reset();
        tweenScale.Play(true);
        MDHelper.GetSoundManager().PlaySound("VictoryWind1", false, false, false);
    }
}
