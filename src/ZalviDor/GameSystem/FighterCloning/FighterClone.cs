/*
 * Records a fighter's timed inputs into chains of input events and replays the chain that best
 * fits the current input context, so a stored clone can act for a player. While Mode is Record,
 * UpdateInput feeds the record buffer and card plays for the matching deck are registered in it.
 * ProcessRecordBuffer then cuts that buffer into chains. During playback, AttempSelectChain waits
 * out a timer and picks the lowest-error chain, and GetInput returns that chain's values each
 * frame. SerializeCompress and DecompressDeserialize form the pair used for storage and transfer.
 */
using Jalrivia.GameSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace ZalviDor.GameSystem.FighterCloning
{
    public class FighterClone
    {
        /// <summary>
        /// Envelope written by SerializeCompress. CheckSum is an MD5 hash of the uncompressed JSON,
        /// and CompressedJson is that JSON LZF-compressed and Base64-encoded.
        /// </summary>
        public class CompressedClone
        {
            public string CheckSum;
            public string CompressedJson;
        }

        public enum CloneMode
        {
            None,
            Record,
            Playback
        }

        public string Name { get; set; }

        public int InstanceId { get; set; }

        public int FighterId { get; set; }

        /// <summary>
        /// Only the card ids are serialized, and AssignCardDefinitions rebuilds Cards from them
        /// after loading.
        /// </summary>
        public List<int> CardIds { get; set; }

        [JsonIgnore]
        public List<CardInfo> Cards { get; set; }

        public List<InputChain> Chains
        {
            get { return chains; }
            set { chains = value; }
        }

        private List<InputChain> chains = new List<InputChain>();

        [JsonIgnore]
        public CloneMode Mode;

        [JsonIgnore]
        public bool IsChainPlayingBack
        {
            get { return activeChain != null && activeChain.IsValid() && !activeChain.ChainComplete; }
        }

        [JsonIgnore]
        public InputContext ActiveInputContext { get; set; }

        [JsonIgnore]
        public InputChain ActiveChain { get { return activeChain; } }

        /// <summary>
        /// Used by CreateChainFromBuffer, in seconds measured from the first event of the chain
        /// being built.
        /// </summary>
        [JsonIgnore]
        public float MaxChainLengthSeconds = 3;

        [JsonIgnore]
        public string ChainSearchField = string.Empty;

        [JsonIgnore]
        public float MaxTimeBetweenInputs = 2.0f;

        private InputChain activeChain = null;

        private InputChain recordBuffer = null;

        private float chainSelectionTimeRemaining = 0;

        [JsonIgnore]
        private InputChain ThreadSelectedChain { get; set; }

        private bool chainSelectionTimerActive = false;

        /// <summary>
        /// Prepares for a new session: it creates the record buffer once or clears it, drops stored
        /// chains whose own Initialize reports failure, and subscribes to card-play events. The
        /// subscription stays until Shutdown removes it.
        /// </summary>
        public void Initialize()
        {
            activeChain = null;

            if (recordBuffer == null)
                recordBuffer = new InputChain { TouchData = new List<InputChain.InputEvent>() };
            else
                recordBuffer.TouchData.Clear();

            // Walks backwards so that RemoveAt cannot shift an unvisited chain into the current
            // index.
            for (int i = Chains.Count - 1; i >= 0; i--)
            {
                if (!Chains[i].Initialize())
                {
                    Chains.RemoveAt(i);
                }
            }

            DeckInfo.CardPlayedEvent += DeckInfo_CardPlayedEvent;
        }

        public void Shutdown()
        {
            DeckInfo.CardPlayedEvent -= DeckInfo_CardPlayedEvent;
            ActiveInputContext = null;
            Mode = CloneMode.None;
        }

        /// <summary>
        /// A null deck, or a deck without cards, gives an empty list. InstanceId keeps its old
        /// value for a null deck, and DeckInfo_CardPlayedEvent compares deck IDs against it.
        /// </summary>
        public void AssignDeck(DeckInfo activeDeck)
        {
            Cards = activeDeck == null || activeDeck.Cards == null ?
                new List<CardInfo>() : activeDeck.Cards;
            CardIds = Cards.Select(c => c.CardId).ToList();
            if (activeDeck != null)
                InstanceId = activeDeck.ID;
        }

        public void UpdateInput(uint value)
        {
            // Guards against calls made before Initialize has created the buffer.
            if (recordBuffer == null)
                return;

            recordBuffer.UpdateRecording(value, ActiveInputContext, Time.deltaTime);
        }

        /// <summary>
        /// Each CreateChainFromBuffer call takes at least one event and moves touch past the events
        /// it took. The loop therefore ends once every buffered event belongs to a chain.
        /// </summary>
        public void ProcessRecordBuffer()
        {
            recordBuffer.PostProcess();
            int totalCount = recordBuffer.TouchData.Count;

            int touch = 0;
            while (touch < totalCount)
            {
                CreateChainFromBuffer(ref touch);
            }
        }

        /// <summary>
        /// Returns the active chain's playback value for this frame, or NoInput when no chain is
        /// selected.
        /// </summary>
        public uint GetInput()
        {
            if (activeChain != null)
            {
                return activeChain.UpdatePlayback(Time.deltaTime);
            }

            return NoInput;
        }

        /// <summary>
        /// Called each frame. When no chain is running, it arms a countdown from
        /// resetTimerStartSec, subtracts the frame time on each call and selects a chain once the
        /// countdown is no longer positive. Example: with 1.0 and 0.25-second frames, the first
        /// four calls count down to 0 and the fifth selects. If SelectChain returns null, the next
        /// call arms the timer again.
        /// </summary>
        public void AttempSelectChain(float resetTimerStartSec)
        {
            if (activeChain == null || activeChain.ChainComplete)
            {
                if (!chainSelectionTimerActive)
                {
                    chainSelectionTimerActive = true;
                    chainSelectionTimeRemaining = resetTimerStartSec;
                }

                if (chainSelectionTimeRemaining > 0f)
                    chainSelectionTimeRemaining -= Time.deltaTime;
                else
                {
                    chainSelectionTimerActive = false;
                    activeChain = SelectChain();
                }
            }
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The checksum hashes the uncompressed JSON, so DecompressDeserialize can check the full
        /// round trip after decompressing.
        /// </summary>
        public string SerializeCompress()
        {
            string fullCloneJson = Serialize();
            var compressedClone = new CompressedClone();
            compressedClone.CheckSum = LZFCompression.GetString(System.Security.Cryptography.MD5.Create().ComputeHash(LZFCompression.GetBytes(fullCloneJson)));
            byte[] jsonBytes = LZFCompression.GetBytes(fullCloneJson);
            byte[] compressedBytes = LZFCompression.Compress(jsonBytes);
            compressedClone.CompressedJson = LZFCompression.GetBase64String(compressedBytes);

            return JsonConvert.SerializeObject(compressedClone);
        }

        /// <summary>
        /// Reverses SerializeCompress. A checksum mismatch is only logged and loading continues.
        /// Malformed input throws from the JSON or Base64 steps, and the callers in
        /// FighterCloningService catch it.
        /// </summary>
        public static FighterClone DecompressDeserialize(string compressedCloneString)
        {
            var compressedClone = JsonConvert.DeserializeObject<CompressedClone>(compressedCloneString);
            byte[] compressedBytes = LZFCompression.GetBase64ByteArray(compressedClone.CompressedJson);
            byte[] jsonBytes = LZFCompression.Decompress(compressedBytes);
            string fullCloneJson = LZFCompression.GetString(jsonBytes);

            // check the MD5
            string checkSum = LZFCompression.GetString(System.Security.Cryptography.MD5.Create().ComputeHash(LZFCompression.GetBytes(fullCloneJson)));
            if (checkSum != compressedClone.CheckSum)
                D.Error("Check Sum on deserialized clone does not compute");

            var clone = JsonConvert.DeserializeObject<FighterClone>(fullCloneJson);

            // assume this is for use on downloaded clones
            clone.AssignCardDefinitions();
            clone.Initialize();

            return clone;
        }

        /// <summary>
        /// This is an emergency method to reduce the size of the chains such that the json payload
        /// will fall below the max allowed upload size (1 mb).
        /// Ideally this would never need to be called.
        /// </summary>
        public void TrimChainCountToPct(float pct)
        {
            // Keeps at least one chain and removes the oldest chains from the front. Example: 40
            // chains at 0.6 keep 24, removing the first 16.
            int newCount = Mathf.Max(1, Mathf.FloorToInt(Chains.Count * pct));

            if (Chains.Count > 0 && newCount < Chains.Count)
            {
                Chains.RemoveRange(0, Chains.Count - newCount);
                D.Log($"Chain count reduced to {Chains.Count}, consider lowering max");
            }
        }

        /// <summary>
        /// Rebuilds Cards from CardIds through the game data store. Ids missing from CardMap are
        /// skipped, so Cards can be shorter than CardIds.
        /// </summary>
        public void AssignCardDefinitions()
        {
            if (Cards == null)
                Cards = new List<CardInfo>();
            else
                Cards.Clear();

            if (CardIds == null)
                CardIds = new List<int>();

            var store = Jalrivia.GameSystem.DataAccess.GameDataStore.Instance;
            for (int i = 0; i < CardIds.Count; i++)
            {
                int id = CardIds[i];
                Jalrivia.GameSystem.Definitions.CardDefinition cardDef = null;
                if (store.CardMap.TryGetValue(id, out cardDef))
                {
                    CardInfo card = new CardInfo(cardDef);
                    Cards.Add(card);
                }
            }
        }

        /// <summary>
        /// Fraction of the active chain already played, e.g. 1.5 of 3 gives 0.5. Returns zero when
        /// there is no chain or the duration is zero, which avoids dividing by zero.
        /// </summary>
        public float GetActiveChainPctComplete()
        {
			if (activeChain == null || activeChain.ChainDuration.IsZero ())
                return 0f;

            return activeChain.ActiveDuration / activeChain.ChainDuration;
        }

        /// <summary>
        /// Starts playback of the best match with the current context. Returns null when there are
        /// no chains or no match.
        /// </summary>
        private InputChain SelectChain()
        {
            if (Chains.Count == 0)
                return null;

            FindBestMatch();
            if (ThreadSelectedChain != null)
            {
                ThreadSelectedChain.StartPlayback(ActiveInputContext);
                return ThreadSelectedChain;
            }

            return null;
        }

        /// <summary>
        /// Picks the chain with the lowest GetError for ActiveInputContext. On ties the earlier
        /// chain wins, because only a strictly smaller error replaces the current pick. The result
        /// is left in ThreadSelectedChain, which is null when Chains is empty.
        /// </summary>
        public void FindBestMatch()
        {
            var context = ActiveInputContext;
            float bestError = float.MaxValue;
            InputChain selectedChain = null;

            for (int i = 0; i < Chains.Count; i++)
            {
                float error = Chains[i].GetError(context);
                if (error < bestError)
                {
                    bestError = error;
                    selectedChain = Chains[i];
                }
            }

            ThreadSelectedChain = selectedChain;
        }

        public const uint NoInput = 0;

        /// <summary>
        /// Builds one chain starting at touchIndex, with times and frames made relative to its
        /// first event. It leaves touchIndex at the first event it did not take.
        /// </summary>
        private void CreateChainFromBuffer(ref int touchIndex)
        {
            var chain = new InputChain { TouchData = new List<InputChain.InputEvent>(), Context = new InputContext(recordBuffer.TouchData[touchIndex].Context) };

            float time = recordBuffer.TouchData[touchIndex].InputTime;
            uint framecount = recordBuffer.TouchData[touchIndex].InputFrame;

            int totalCount = recordBuffer.TouchData.Count;
            while (touchIndex < totalCount)
            {
                var touchCurrent = recordBuffer.TouchData[touchIndex];
                touchCurrent.InputTime -= time;
                touchCurrent.InputFrame -= framecount;
                chain.TouchData.Add(touchCurrent);

                // if we haven't reached teh last input, lets test for some conditions that signal the end of a chain
                touchIndex++;
                if (touchIndex >= totalCount)
                    break;

                var touchNext = recordBuffer.TouchData[touchIndex];
                var touchNextTime = touchNext.InputTime - time;

                // don't merge input that happen far apart
                bool shouldSplit = false;
                // Example: the current event is released at relative 0.5 and the next starts at
                // relative 3.0, giving a gap of 2.5, over the default 2.0, so the chain ends. The
                // chain also ends when the next event starts past MaxChainLengthSeconds, e.g. at
                // relative 3.2 with the default 3.
                if (touchNextTime - touchCurrent.ReleaseTime > MaxTimeBetweenInputs)
                    shouldSplit = true;

                // if the situation should end, break the chain
                if (touchNextTime > MaxChainLengthSeconds)
                    shouldSplit = true;

                if (shouldSplit)
                    break;
            }

            if (chain.TouchData.Count > 0)
            {
                chain.PostProcess();
                Chains.Add(chain);

                // remove older chains if we're exceeding max number of chains
                if (Chains.Count >=  FighterCloningService.Instance.MaxNumInputChainsPerClone)
                {
                    // Removes the oldest chain once the count reaches the constant. With a limit
                    // of 10, adding the tenth chain removes the first and leaves 9.
                    Chains.Remove(Chains[0]);
                }
            }
        }

        /// <summary>
        /// Records card plays only while recording, and only for the deck whose ID AssignDeck
        /// stored.
        /// </summary>
        private void DeckInfo_CardPlayedEvent(DeckInfo deck, CardInfo card)
        {
            if (Mode != CloneMode.Record || recordBuffer == null || deck.ID != InstanceId)
                return;

            // register last card played
            recordBuffer.RegisterCardPlayed(card);
        }
    }
}
