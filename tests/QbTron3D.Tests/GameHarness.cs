using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Common;
using Common.GameStates;
using Common.Options;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using QbTron3D;
using QbTron3D.GameStates;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QbTron3D.Tests
{
    /// <summary>
    /// Runs TheGame frame by frame on the stand-in host, with saved files in a fresh folder and the
    /// shared settings back at their defaults.
    /// </summary>
    internal sealed class GameHarness : IDisposable
    {
        public readonly TheGame Game;
        public readonly string SaveFolder;

        public GameHarness(bool trial = true)
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "qbtron-tests-" + Guid.NewGuid().ToString("N"));
            StorageDevice.RootPath = SaveFolder;
            Guide.SimulateTrialMode = trial;
            Keyboard.SetState(new KeyboardState());
            GamePad.SetState(PlayerIndex.One, Pad());
            // Dialogs share the last input they saw, across games: clear it, or an Enter still
            // down when another test ended hides this test's first Enter in a dialog.
            typeof(Common.Dialogs.Dialog).GetField("previousKeyboardState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new KeyboardState());
            typeof(Common.Dialogs.Dialog).GetField("previousGamepadState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Pad());
            MainOptions.Instance["Difficulty"].Value = BaseOptions.Difficulty.Easy;
            MainOptions.Instance["Mission Text"].Value = BaseOptions.Switch.On;
            MainOptions.Instance["Sound"].Value = BaseOptions.LevelSwitch.Medium;
            MainOptions.Instance["Music"].Value = BaseOptions.LevelSwitch.Low;
            HiScore.Instance = new HiScore();
            Awards.Instance = new Awards(Awards.MaxAwards);
            Game = new TheGame();
        }

        public IGameState State { get { return Get<IGameState>(Game, "gameState"); } }

        /// <summary>
        /// One frame with these keys held.
        /// </summary>
        public void Frame(params Keys[] keys)
        {
            Keyboard.SetState(new KeyboardState(keys));
            Game.RunOneFrame();
            Keyboard.SetState(new KeyboardState());
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the time limit.
        /// </summary>
        public void RunUntil(Func<bool> condition, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// Through logo and intro to the main menu.
        /// </summary>
        public MenuState ToMenu()
        {
            RunUntil(() => State is IntroState);
            Frame(Keys.Enter);
            RunUntil(() => State is MenuState);
            return (MenuState)State;
        }

        /// <summary>
        /// Picks the main-menu entry with this name.
        /// </summary>
        public void Choose(string entry)
        {
            var menu = (MenuState)State;
            BaseOptions options = MainOptions.Instance;
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].Name == entry)
                {
                    menu.mainOptionsDlg.Selected = i;
                }
            }
            Frame(Keys.Enter);
            Game.RunOneFrame();
        }

        /// <summary>
        /// From the menu into play, with the mission briefing off, once QbTron's welcome is over.
        /// </summary>
        public PlayState ToPlay()
        {
            ToMenu();
            MainOptions.Instance["Mission Text"].Value = BaseOptions.Switch.Off;
            Choose("New Game");
            var play = (PlayState)State;
            RunUntil(() => !play.QbTron.IsActive);
            Game.RunOneFrame();
            return play;
        }

        /// <summary>
        /// A connected pad with these buttons held.
        /// </summary>
        public static GamePadState Pad(params Buttons[] buttons)
        {
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Find(target.GetType(), field).GetValue(target is Type ? null : target);
        }

        public static void Set(object target, string field, object value)
        {
            Find(target.GetType(), field).SetValue(target, value);
        }

        public static object Call(object target, string method, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null) return info.Invoke(target, args);
            }
            throw new MissingMethodException(method);
        }

        private static FieldInfo Find(Type type, string field)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null) return info;
            }
            throw new MissingFieldException(field);
        }

        public void Dispose()
        {
            Game.Dispose();
            Keyboard.SetState(new KeyboardState());
            GamePad.SetState(PlayerIndex.One, Pad());
            Guide.SimulateTrialMode = true;
            if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
        }
    }
}
