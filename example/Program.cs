using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: loads the scene with TestSpawn's count from the first argument, plays its frames in real time and
/// carries out the operator's lines from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Load(args.Length > 0 ? int.Parse(args[0]) : 0);

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Enqueue(line);
        });
        reader.IsBackground = true;
        reader.Start();

        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        double last = 0;
        // Each frame runs before the lines that came during it, so the first lines find the scene started.
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            while (lines.TryDequeue(out string line))
                Operate(line);
            Thread.Sleep(15);
        }
    }

    /// <summary>
    /// `type NAME TEXT` fills an InputField, `click NAME` clicks an active, interactable Button, `key NAME`
    /// presses a key for one frame, `show` prints each active Text and each active Image's fill.
    /// </summary>
    public static void Operate(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        try
        {
            if (words[0] == "type")
                GameObject.Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
            else if (words[0] == "click")
            {
                Button button = GameObject.Find(words[1])?.GetComponent<Button>();
                if (button != null && button.interactable)
                    button.onClick.Invoke();
            }
            else if (words[0] == "key")
                Input.Press(Enum.Parse<KeyCode>(words[1]));
            else if (words[0] == "show")
            {
                foreach (Component shown in UnityEngine.Object.FindObjectsOfType<Component>())
                {
                    if (shown is Text text)
                        Console.WriteLine(text.gameObject.name + ": " + text.text);
                    if (shown is Image image)
                        Console.WriteLine(image.gameObject.name + ": " + image.fillAmount.ToString("0.00"));
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
