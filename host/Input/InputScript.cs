/*
 * Plays a plain-text script of player actions against the running game, one step per line, through
 * PlayerDevices, RemoteClients and Engine's frame stepping. Run strips comments, splits each line
 * into at most three words, hands them to Step and prints any failure with the script's 1-based
 * line number and the words read; a reported failure does not stop the run. Step maps the first
 * word to a device call, advances the game one frame after each step except wait and unknown ones,
 * and turns a false result into a message naming what was missing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The host's --input file: the player's steps, one a line, run in order in game time ('#' starts a comment, at the
    // line's start or after a space; NAME#N names the Nth object of that name).
    // A step that names an unknown action or no active object says so, and the run goes on.
    public static class InputScript
    {
        public const string Help = "wait S | press/release/tap ACTION | move X Y | look DX DY | scroll N | click/rightclick/hover NAME | type NAME TEXT | drag NAME VALUE | gamepad attach/detach | join NAME [VERSION] | leave NAME | screen";

        // Runs the lines; returns the game time they took (unscaled: a paused game still counts).
        public static float Run(string[] lines, PlayerDevices devices, TextWriter output)
        {
            float start = Time.unscaledTime;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // A '#' starts a comment only at the line's start or after whitespace, so "click
                // Slot#2 # second" keeps "click Slot#2".
                Match comment = Regex.Match(line, @"(^|\s)#");
                // Splitting on whitespace into at most three words leaves the rest of the line in
                // the third, so "type Field hello world" passes the text "hello world".
                string[] words = (comment.Success ? line.Substring(0, comment.Index) : line).Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
                // Blank and comment-only lines are skipped; once the game asks to quit, every
                // remaining line is skipped too.
                if (words.Length == 0 || Engine.QuitRequested)
                {
                    continue;
                }
                string failure;
                try
                {
                    failure = Step(words, devices, output);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentNullException)
                {
                    failure = "expected " + Help;
                }
                if (failure != null)
                {
                    output.WriteLine($"[Input] line {i + 1} '{string.Join(" ", words)}': {failure}");
                }
            }
            return Time.unscaledTime - start;
        }

        // One step; what it could not do, or null.
        private static string Step(string[] words, PlayerDevices devices, TextWriter output)
        {
            string argument = words.Length > 1 ? words[1] : null;
            bool done = true;
            switch (words[0])
            {
                case "wait":
                    // Runs the game for that many seconds and returns at once, without the extra
                    // frame that the other steps take.
                    Engine.RunFor(Number(argument));
                    return null;
                case "press":
                    done = devices.Press(argument);
                    break;
                case "release":
                    done = devices.Release(argument);
                    break;
                case "tap":
                    done = devices.Tap(argument);
                    break;
                case "move":
                    devices.Move(Number(argument), Number(words[2]));
                    break;
                case "look":
                    devices.Look(Number(argument), Number(words[2]));
                    break;
                case "scroll":
                    devices.Scroll(Number(argument));
                    break;
                case "click":
                    done = devices.Click(argument);
                    break;
                case "rightclick":
                    done = devices.RightClick(argument);
                    break;
                case "hover":
                    done = devices.Hover(argument);
                    break;
                case "type":
                    // Without a third word the field is emptied, and Enter is still pressed.
                    done = devices.Type(argument, words.Length > 2 ? words[2] : "");
                    break;
                case "drag":
                    done = Drag(argument, Number(words[2]));
                    break;
                case "gamepad":
                    devices.Gamepad(argument == "attach");
                    done = argument == "attach" || argument == "detach";
                    break;
                case "join":
                    string refused = RemoteClients.Join(argument, words.Length > 2 ? words[2] : null);
                    // One frame lets the join be processed before the next line; a refusal is
                    // reported with the client's name in front.
                    Engine.Step();
                    return refused == null ? null : argument + " " + refused;
                case "leave":
                    done = RemoteClients.Leave(argument);
                    break;
                case "screen":
                    output.WriteLine($"[Screen] at {Time.unscaledTime:0.##} s");
                    // Each shown line is indented under the heading; a trailing '\r' is trimmed
                    // because AppendLine may end lines with "\r\n".
                    foreach (string shown in devices.Screen().Split('\n', StringSplitOptions.RemoveEmptyEntries))
                    {
                        output.WriteLine("[Screen]   " + shown.TrimEnd('\r'));
                    }
                    break;
                default:
                    return "unknown step; expected " + Help;
            }
            // Each step that gets here advances one frame so the next line sees its effect; tap
            // has already stepped once inside.
            Engine.Step();
            if (!done)
            {
                // The message names what was looked for: input fields for type, sliders for drag,
                // remote players for leave, UI objects for click, rightclick and hover, and
                // actions for the rest.
                return words[0] == "type" ? "no active input field " + argument
                    : words[0] == "drag" ? "no active slider " + argument
                    : words[0] == "leave" ? "no remote player " + argument
                    : words[0].EndsWith("click") || words[0] == "hover" ? "no active UI object " + argument
                    : "no action " + argument;
            }
            return null;
        }

        // The slider's handle dragged to the place of the value.
        private static bool Drag(string nameOrPath, float value)
        {
            // The slider is searched from the found object down through its children, so a path to
            // the slider's parent works too.
            GameObject target = PlayerDevices.FindUi(nameOrPath);
            UnityEngine.UI.Slider slider = target != null ? target.GetComponentInChildren<UnityEngine.UI.Slider>() : null;
            if (slider != null)
            {
                slider.value = value;
            }
            return slider != null;
        }

        private static float Number(string word)
        {
            // Invariant culture keeps '.' as the decimal point whatever the machine's locale; a
            // null word throws ArgumentNullException, which Run reports.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
