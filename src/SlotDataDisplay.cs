/*
 * Keeps a save-slot label current while the menu is open, reading the ".save" file named after
 * this GameObject. A filled slot shows its first two stored lines and its play time, and enables
 * the collider. An empty slot shows a free-slot label and, when the parent is loadgame_slots,
 * disables the collider so it cannot be chosen.
 */
using System;
using UnityEngine;
using System.IO;

public class SlotDataDisplay : MonoBehaviour
{
    public UILabel LABEL;
    float delay = 0;
    // Use this for initialization
    void Start()
    {

    }
    void Update()
    {
        if (!Simulation.instance.menu)
            return;
        if (Time.time < delay)
            return;
        // This limits the file reads to once every two seconds instead of every frame.
        delay = Time.time + 2f;
        if (File.Exists("" + name + ".save") && File.ReadAllText("" + name + ".save").Length > 0)
        {
            string[] data_save = File.ReadAllText("" + name + ".save").Split(new string[] { "[game_data_begin]" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (data_save.Length > 0)
            {
                // The first chunk needs at least four lines, with the fourth an integer count of
                // seconds; otherwise the indexing or int.Parse throws.
                string[] data = data_save[0].Split('\n');
                int g_timmer = int.Parse(data[3]);
                int hours = g_timmer / 3600; // 5400/3600 -> 1,5 -> 1 hour
                int minutes = (g_timmer % 3600) / 60; // (5400%3600)/60 -> 30 minutes
                int seconds = g_timmer % 60; // 5400%60 -> 0 seconds
                // timer text
                string timer_text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
                LABEL.text = "[DBDB70]" + data[0].Replace("\n", string.Empty) + "[-]" + "\n" + data[1].Replace("\n", string.Empty) + "\n" + timer_text;
                // A filled slot sits the label at y 24 to fit three lines, and an empty one at 0.
                LABEL.transform.localPosition = new Vector3(LABEL.transform.localPosition.x, 24f, LABEL.transform.localPosition.z);
                collider.enabled = true;
            }
        }
        else
        {
            LABEL.text = "Free Data Slot [CDC1C5]" + name + "[-]";
            LABEL.transform.localPosition = new Vector3(LABEL.transform.localPosition.x, 0f, LABEL.transform.localPosition.z);
            if (transform.parent.name == "loadgame_slots")
                collider.enabled = false;
        }
    }
}
