/*
 * Runs a directional-input minigame on the local machine. StartGame picks up to twelve catalogue
 * profiles, and BeginRound loads each profile's dial as the sequence to enter. Update counts down
 * the round timer and checks each polled key press against the next expected direction. A
 * completed dial adds a time bonus and moves to the next round, while a wrong key or an expired
 * timer ends the game. Observers read the public properties and react to OnGameStart, OnChanged
 * and OnGameEnd, and Update does nothing until StartGame sets IsPlaying.
 */
using System;
using System.Collections.Generic;
using HelldiversMod.Modules;
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    /// <summary>Local input, timing and scoring for the arcade cabinet minigame.</summary>
    public class StratagemHeroController : MonoBehaviour
    {
        public enum Direction { Up, Down, Left, Right }

        public enum InputResult { None, Correct, Wrong }

        /// <summary>
        /// Caps the round count; a catalogue with fewer profiles yields fewer rounds.
        /// </summary>
        public const int maxRounds = 12;
        /// <summary>
        /// Round time is dial length times timePerInput plus timeFlatBonus, so a four-input dial
        /// gets 4 × 1 + 1.5 = 5.5 seconds.
        /// </summary>
        public const float timePerInput = 1f;
        public const float timeFlatBonus = 1.5f;
        public const int pointsPerInput = 100;
        /// <summary>
        /// Seconds left when a dial is finished are converted to points at this rate and rounded,
        /// so 2.3 s left gives 115 points.
        /// </summary>
        public const float completionBonusPerSecond = 50f;

        private List<StratagemProfile> roundList;
        private float inputCooldown;
        /// <summary>
        /// After each accepted key press, polling pauses for this long while the round timer keeps
        /// running.
        /// </summary>
        private const float InputCooldownTime = 0.06f;

        public bool IsPlaying { get; private set; }
        public int CurrentRound { get; private set; }
        public int TotalRounds { get; private set; }
        public int Score { get; private set; }
        public int InputIndex { get; private set; }
        public float TimeRemaining { get; private set; }
        public float RoundTimeLimit { get; private set; }
        public Direction[] CurrentSequence { get; private set; }
        public string CurrentName { get; private set; }
        public Sprite CurrentIcon { get; private set; }
        public InputResult LastInputResult { get; private set; }
        public bool GameWon { get; private set; }
        public CharacterBody ActivePlayer { get; private set; }

        public event Action OnGameEnd;
        public event Action OnGameStart;
        public event Action OnChanged;

        public void StartGame(CharacterBody player)
        {
            // Shuffle the full catalogue, sort by sequence length, then take the shortest rounds.
            var shuffled = new List<StratagemProfile>(StratagemCatalog.All);
            // Fisher–Yates shuffle. Because the sort below groups profiles by length, the shuffle
            // decides which of several equal-length dials make the cut.
            for (int i = shuffled.Count - 1; i > 0; i--)
            {
                int swapIndex = UnityEngine.Random.Range(0, i + 1);
                var temp = shuffled[i];
                shuffled[i] = shuffled[swapIndex];
                shuffled[swapIndex] = temp;
            }
            shuffled.Sort((StratagemProfile a, StratagemProfile b) => a.Dial.Length.CompareTo(b.Dial.Length));

            // Taking the first TotalRounds after the sort keeps the shortest dials and plays them
            // shortest first.
            TotalRounds = Mathf.Min(maxRounds, shuffled.Count);
            roundList = shuffled.GetRange(0, TotalRounds);

            ActivePlayer = player;
            IsPlaying = true;
            CurrentRound = 0;
            Score = 0;
            GameWon = false;
            LastInputResult = InputResult.None;

            // The cabinet's idle theme must not stack on top of the hero minigame theme.
            Util.PlaySound("Stop_Hero_Theme", gameObject);
            Util.PlaySound("Play_Hero_Start", gameObject);
            Util.PlaySound("Play_Hero_Loop", gameObject);
            OnGameStart?.Invoke();

            BeginRound();
        }

        private void BeginRound()
        {
            // CurrentRound is 1-based once incremented, so the profile for round n sits at index n
            // − 1.
            CurrentRound++;
            InputIndex = 0;
            LastInputResult = InputResult.None;

            var profile = roundList[CurrentRound - 1];
            CurrentSequence = profile.Dial;
            CurrentName = Language.GetString("CALDAREX_HELLDIVER_STRATAGEM_" + profile.TokenKey + "_NAME");
            CurrentIcon = profile.Icon;

            RoundTimeLimit = profile.Dial.Length * timePerInput + timeFlatBonus;
            TimeRemaining = RoundTimeLimit;

            OnChanged?.Invoke();
        }

        public Sprite IconForOffset(int offset)
        {
            if (roundList == null)
            {
                return null;
            }

            // Offset counts from the current round: 0 is the current profile, 1 the next and −1
            // the previous. Any index outside the chosen rounds returns null, as does a call
            // before the first StartGame.
            int index = (CurrentRound - 1) + offset;
            if (index < 0 || index >= roundList.Count)
            {
                return null;
            }

            return roundList[index].Icon;
        }

        /// <summary>
        /// Start plays the idle theme, StartGame stops it and EndGame restarts it, while OnDestroy
        /// stops both the theme and the loop.
        /// </summary>
        private void Start()
        {
            Util.PlaySound("Play_Hero_Theme", gameObject);
        }

        private void OnDestroy()
        {
            Util.PlaySound("Stop_Hero_Theme", gameObject);
            Util.PlaySound("Stop_Hero_Loop", gameObject);
        }

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }

            // The timer is charged before input is read, so a key pressed on the frame the time
            // runs out does not count.
            TimeRemaining -= Time.deltaTime;
            if (TimeRemaining <= 0f)
            {
                Util.PlaySound("Play_Hero_Failure", gameObject);
                EndGame(false);
                return;
            }

            // During the cooldown no key is read, so presses in that window are dropped rather
            // than queued.
            if (inputCooldown > 0f)
            {
                inputCooldown -= Time.deltaTime;
                return;
            }

            Direction? pressed = PollDirectionalInput();
            if (!pressed.HasValue)
            {
                return;
            }

            inputCooldown = InputCooldownTime;

            // Each correct key adds pointsPerInput and advances InputIndex, and completing the
            // dial adds the time bonus. A four-key dial finished with 2.3 s left earns 400 + 115 =
            // 515.
            if (pressed.Value == CurrentSequence[InputIndex])
            {
                LastInputResult = InputResult.Correct;
                Score += pointsPerInput;
                InputIndex++;

                if (InputIndex >= CurrentSequence.Length)
                {
                    Score += Mathf.RoundToInt(TimeRemaining * completionBonusPerSecond);

                    // A completed dial wins only in the last of TotalRounds; otherwise the next
                    // round starts with a fresh timer.
                    if (CurrentRound >= TotalRounds)
                    {
                        Util.PlaySound("Play_Hero_Success", gameObject);
                        EndGame(true);
                    }
                    else
                    {
                        Util.PlaySound("Play_Hero_Hit", gameObject);
                        BeginRound();
                    }
                }
                else
                {
                    OnChanged?.Invoke();
                    Util.PlaySound("Play_Hero_Correct", gameObject);
                }
            }
            else
            {
                // One wrong key ends the whole game; a round cannot be retried.
                LastInputResult = InputResult.Wrong;
                Util.PlaySound("Play_Hero_Error", gameObject);
                Util.PlaySound("Play_Hero_GameOver", gameObject);
                EndGame(false);
            }
        }

        private Direction? PollDirectionalInput()
        {
            Direction? dir = null;
            // When several keys go down in the same frame, the first match in Up, Down, Left,
            // Right order wins.
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) dir = Direction.Up;
            else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow)) dir = Direction.Down;
            else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)) dir = Direction.Left;
            else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)) dir = Direction.Right;

            // Chat typing uses arrows/WASD, so ignore while typing to keep chat editable.
            if (dir.HasValue && Config.Typing())
            {
                return null;
            }

            return dir;
        }

        private void EndGame(bool won)
        {
            // OnGameEnd fires before ActivePlayer is cleared, so handlers can still read
            // ActivePlayer, Score and GameWon.
            GameWon = won;
            IsPlaying = false;
            Util.PlaySound("Stop_Hero_Loop", gameObject);
            Util.PlaySound("Play_Hero_Theme", gameObject);
            OnGameEnd?.Invoke();
            ActivePlayer = null;
        }
    }
}
