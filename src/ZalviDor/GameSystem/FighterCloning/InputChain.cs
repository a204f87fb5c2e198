/*
 * Records one fighter's input as a list of timed key events and plays it back later, together with
 * the fight state at the time of recording. While recording, UpdateRecording runs once per frame:
 * it extends the last event while the same key stays held, and starts a new event when the key
 * changes or after a gap. For playback, StartPlayback resets the counters and UpdatePlayback
 * returns the key whose time window covers the elapsed time. GetError scores how far a live
 * InputContext is from the recorded one; a lower score is a closer match. Initialize resets the
 * counters, sets the per-flag error used by GetError and builds CardsPlayed.
 */
using ZalviDor.ElbeTo;
using Jalrivia.GameSystem;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ZalviDor.GameSystem.FighterCloning
{
    public class InputChain
    {
        /// <summary>
        /// One continuous hold of one key value, stored in both frames and seconds.
        /// </summary>
        public class InputEvent
        {
            public uint KeyValue;           // The button/key being pressed
            public uint InputFrame;         // The suggested battlecore frame this input should be activated on
            public uint Duration;           // How many frames this button should be held for
            [JsonIgnore]
            public uint ReleaseFrame
            {
                // The last frame held, counted inclusively: InputFrame 5 with Duration 3 covers
                // frames 5, 6 and 7, so ReleaseFrame is 7.
                get { return InputFrame + Duration - 1; }
            }

            public float InputTime;         // The suggested time during the fight that this input should activate
            public float ReleaseTime
            {
                // InputTime 1.0 with Length 0.5 gives 1.5.
                get { return InputTime + Length; }
            }

            public float Length;            // How long the button is suggested to be held (in seconds)

            public InputContext Context;    // The state of the fight at the start of executing this input
            /// <summary>
            /// Stays -1 until RegisterCardPlayed sets it; PostProcess compares it with
            /// CardInfo.InvalidCardId.
            /// </summary>
            public int OutgameId = -1;
        }

        public List<InputEvent> TouchData { get; set; }    // Input events sorted by their start time (although some may end later than the next on in the list)
        public InputContext Context { get; set; }   // The state when this chain was originally recorded

        [JsonIgnore]
        public bool ChainComplete
        {
            get { return chainComplete; }
        }

        [JsonIgnore]
        public List<CardInfo> CardsPlayed { get; private set; }
        [JsonIgnore]
        public uint ChainLength
        {
            // Taken from the last event only, so an earlier event held longer does not lengthen
            // it.
            get { return TouchData.Count <= 0 ? 0 : TouchData[TouchData.Count - 1].ReleaseFrame; }
        }

        [JsonIgnore]
        public float ChainDuration
        {
            get { return TouchData.Count <= 0 ? 0 : TouchData[TouchData.Count - 1].ReleaseTime; }
        }

        [JsonIgnore]
        public InputContext ActiveContext { get; set; }

        [JsonIgnore]
        public float ActiveDuration
        {
            get { return activeDuration; }
        }

        private uint activeFrame;
        private float activeDuration;

        private bool chainComplete;

        /// <summary>
        /// One over the number of recorded state flags, so a mismatch on every flag adds up to 1.
        /// </summary>
        private float errorPerFlag = 1f;

        /// <summary>
        /// A distance gap of 1 costs 3, every own flag differing costs 1, and every opponent flag
        /// differing costs 6.
        /// </summary>
        public const float DistanceWeight = 3f;
        public const float MyStateWeight = 1f;
        public const float OpponentStateWeight = 6f;

        public bool Initialize()
        {
            activeFrame = 0;
            activeDuration = 0f;
            chainComplete = false;

            CalculateErrorPerFlag();
            return PostProcess();
        }

        public void CalculateErrorPerFlag()
        {
            // With no recorded flags, each flag costs 1.
            if(Context == null || Context.StateFlags == null || Context.StateFlags.Length == 0)
            {
                errorPerFlag = 1f;
                return;
            }

            errorPerFlag = Context.StateFlags == null ? 1f : 1f / Context.StateFlags.Length;
        }

        /// <summary>
        /// TouchData is kept as it is; only the playback counters and the live context change.
        /// </summary>
        public void StartPlayback(InputContext activeContext)
        {
            activeFrame = 0;
            activeDuration = 0f;
            ActiveContext = activeContext;

            chainComplete = false;
        }

        public void UpdateRecording(uint value, InputContext activeContext, float deltaTime)
        {
            // The counters advance on frames with no input too, so gaps show up in later
            // InputFrame and InputTime values.
            ++activeFrame;
            activeDuration += deltaTime;

            if(TouchData == null)
                TouchData = new List<InputEvent>();
            // Zero means no key; the next non-zero frame then fails the ReleaseFrame ==
            // activeFrame − 1 test and starts a new event.
            if (value == 0)
                return;
                    
            InputEvent currEvent = TouchData.Count <= 0 ? null : TouchData[TouchData.Count - 1];
            // With an event that has InputFrame 4 and Duration 2 (ReleaseFrame 5), the same key on
            // frame 6 extends it to Duration 3; after an empty frame 6, the key on frame 7 starts
            // a new event.
            bool appendTouchData = currEvent != null && currEvent.KeyValue == value && currEvent.ReleaseFrame == activeFrame - 1;

            if (!appendTouchData)
            {
                currEvent = new InputEvent
                {
                    KeyValue = value,
                    InputFrame = activeFrame,
                    InputTime = activeDuration,
                    Context = new InputContext(activeContext)
                };
            }

            ++currEvent.Duration;
            currEvent.Length += deltaTime;
            
            if (!appendTouchData)
            {
                TouchData.Add(currEvent);
            }
        }

        public uint UpdatePlayback(float deltaTime)
        {
            // Completion is judged by frame count, but the returned key is chosen by elapsed time,
            // so the two can differ when the frame rate differs from the recording.
            ++activeFrame;
            activeDuration += deltaTime;
            if (TouchData.Count > 0)
            {
                InputEvent lastEvent = TouchData[TouchData.Count - 1];
                if (activeFrame > lastEvent.ReleaseFrame)
                {
                    chainComplete = true;
                }
            }
            else
            {
                chainComplete = true;
            }

            // Both ends of a window are inclusive, and the first match wins: with A from 0 to 0.5
            // and B from 0.5 to 0.8, the result at 0.5 is A.
            for (int i = 0; i < TouchData.Count; ++i)
            {
                InputEvent currentEvent = TouchData[i];
                if (currentEvent.InputTime <= activeDuration && activeDuration <= currentEvent.ReleaseTime)
                    return currentEvent.KeyValue;
            }

            // Zero means no key, during gaps or after the chain.
            return 0;
        }

        public bool IsValid()
        {
            return TouchData != null && TouchData.Count > 0;
        }

        /// <summary>
        /// Rebuilds CardsPlayed from the events' OutgameId values, and returns true only when
        /// Context and both of its flag arrays exist.
        /// </summary>
        public bool PostProcess()
        {
            
            CardsPlayed = new List<CardInfo>();
            for (int i = 0; i < TouchData.Count; ++i)
            {
                if (TouchData[i].OutgameId != CardInfo.InvalidCardId)
                {
                    CardsPlayed.Add(CardInfo.FromOutgameId(TouchData[i].OutgameId));
                }
            }
            bool result = (Context != null) && (Context.StateFlags != null) && (Context.OpponentFlags != null);
            return result;
        }

        /// <summary>
        /// Attaches the card to the newest event, replacing any earlier id there; with no events,
        /// nothing is recorded.
        /// </summary>
        public void RegisterCardPlayed(CardInfo card)
        {
            InputEvent currEvent = TouchData.Count <= 0 ? null : TouchData[TouchData.Count - 1];
            if (currEvent != null)
            {
                currEvent.OutgameId = card.CardId;
            }
        }

        public float GetError(InputContext activeContext)
        {
            // A recorded distance of 2.0 and a live distance of 2.5 give 0.5, which contributes
            // 1.5 after weighting.
            float distError = Mathf.Abs(Context.Distance - activeContext.Distance);

            float myError = 0f; 
            float opponentError = 0f;
            // Flags are compared only up to the shorter StateFlags length, and OpponentFlags are
            // indexed with the same count.
            int flagCount = Mathf.Min(Context.StateFlags.Length, activeContext.StateFlags.Length);
            // Starts at full error and subtracts errorPerFlag for each match. With 4 flags (0.25
            // each), 3 own matches leave 0.25 and 2 opponent matches leave 0.5. Adding 1.5 for
            // distance gives 1.5 + 0.25 + 3 = 4.75.
            myError = errorPerFlag * flagCount;
            opponentError = errorPerFlag * flagCount;
            for (int i = 0; i < flagCount; ++i)
            {
                myError -= Context.StateFlags[i] == activeContext.StateFlags[i] ? errorPerFlag : 0f;
                opponentError -= Context.OpponentFlags[i] == activeContext.OpponentFlags[i] ? errorPerFlag : 0f;
            }

            // Weight each category relative to distance
            float error = distError * DistanceWeight + myError * MyStateWeight + opponentError * OpponentStateWeight;
            return error;
        }
    }
}
