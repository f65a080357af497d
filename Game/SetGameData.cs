/*
 * Debug buttons for editing saved game state. One button parses a "name=value;name=value" string
 * and writes each value by reflection into the matching field of the game state. The other button
 * replaces lifetime earnings with a single positive number. Every successful write is followed by
 * a save.
 */
using System;
using System.Reflection;
using UnityEngine;
using GameUtils;

public class SetGameData : ProgressGameBase
{
    protected override void OnLink()
    {
        base.OnLink();

        // Both buttons are looked up as children by name, and each gets its click handler replaced
        // by a single delegate.
        UIButton button = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "SetBonus",false, true);
        UIButton lifeCyclebutton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "SetLifeEarnings", false, true);
        button.onClick.Clear();
        button.onClick.Add(new EventDelegate(this, "SetState"));

        lifeCyclebutton.onClick.Clear();
        lifeCyclebutton.onClick.Add(new EventDelegate(this, "SetLifetimeEarnings"));
    }

    public void SetState()
    {
        DialogController.ShowInputDialog("Claim Bonus", "type bonus amount", "OK", "CANCEL", (DialogController.Choice choice, string inputText, DialogController controller) =>
        {
            if (choice == DialogController.Choice.YES)
            {
                // For example, "a=1;b=2" becomes two pairs, and a trailing ';' adds an empty entry
                // that the length check below drops.
                string[] args = inputText.Split(';');

                Type t = typeof(State);
                for (int i = 0; i < args.Length; ++i )
                {
                    string[] kv = args[i].Split('=');
                    // An entry without exactly one '=', such as "x" or "x=1=2", is skipped without
                    // a log message.
                    if(kv.Length == 2)
                    {
                        // Names must match exactly, so "a=1; b=2" looks up " b" with a leading
                        // space and logs it as not found.
                        FieldInfo field = t.GetField(kv[0], BindingFlags.GetField | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                        if(field != null)
                        {
							// Only Scienmetic, double, int and string fields are written; a field
							// of any other type is found but left untouched.
							if(field.FieldType == typeof(Scienmetic))
                            {
                                string fieldValueString = kv[1];
                                Scienmetic sci = new Scienmetic();
                                sci.FromString(fieldValueString);
                                field.SetValue(s_gameState, sci);
                                // The game is saved after each pair is written, so three valid
                                // pairs cause three saves.
                                ProgressGameBase.SaveGame();
                            }
                            else if(field.FieldType == typeof(double))
                            {
                                // Invariant culture expects '.' as the decimal separator. Text
                                // that cannot be parsed throws, which stops the remaining pairs,
                                // while earlier pairs stay written and saved.
                                double dbl = Convert.ToDouble(kv[1], System.Globalization.CultureInfo.InvariantCulture);
                                field.SetValue(s_gameState, dbl);
                                ProgressGameBase.SaveGame();
                            }
                            else if(field.FieldType == typeof(int))
                            {
                                // A value that is not a whole number is skipped, and parsing
                                // carries on with the next pair.
                                int n;
                                if(int.TryParse(kv[1], out n))
                                {
                                    field.SetValue(s_gameState, n);
                                    ProgressGameBase.SaveGame();
                                }
                            }
                            else if(field.FieldType == typeof(string))
                            {
                                // The whole text after '=' is stored untrimmed.
                                string str = kv[1];
                                field.SetValue(s_gameState, str);
                                ProgressGameBase.SaveGame();
                            }
                        }
                        else
                        {
                            Debug.LogError("Field " + kv[0] + " not found ");
                        }
                    }
                }
            }
        });
    }



    /// <summary>
    /// Empty input, or a value that is not greater than zero, leaves lifetime earnings unchanged.
    /// </summary>
    public void SetLifetimeEarnings()
    {
        DialogController.ShowInputDialog("Lifetime Earnings", "type bonus amount", "OK", "CANCEL", (DialogController.Choice choice, string inputText, DialogController controller) =>
        {
            if (choice == DialogController.Choice.YES &&
                !string.IsNullOrEmpty(inputText))
            {
                Scienmetic newLifetime = new Scienmetic();
                newLifetime.FromString(inputText);
                if(newLifetime.GreaterThanZero())
                {
                    s_gameState.m_lifetimeEarningsSci = newLifetime;
                    ProgressGameBase.SaveGame();
                }
            }
        });
    }



}
