// A small replacement of the iTween tween plug-in: the calls that the game makes. MoveTo tweens linearly at a
// speed and then calls its oncomplete; the Update and RotateTo calls move part of the way on each call, as the
// game calls them every frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear
    }

    Vector3 target;
    float speed;
    GameObject completeTarget;
    string complete;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>
    /// To `position` at `speed` units a second.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.target = (Vector3)args["position"];
        tween.speed = Convert.ToSingle(args["speed"]);
        tween.completeTarget = (GameObject)args["oncompletetarget"];
        tween.complete = (string)args["oncomplete"];
    }

    void Update()
    {
        Vector3 way = target - transform.position;
        float step = speed * Time.deltaTime;
        if (way.magnitude > step)
        {
            transform.position = transform.position + way.normalized * step;
            return;
        }
        transform.position = target;
        Destroy(this);
        if (completeTarget != null && complete != null)
            Engine.SendAll(completeTarget, complete);
    }

    public static void MoveUpdate(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 to = new Vector3(Convert.ToSingle(args["x"]), Convert.ToSingle(args["y"]), Convert.ToSingle(args["z"]));
        t.position = t.position + (to - t.position) * Part(args);
    }

    /// <summary>
    /// Turns to face `looktarget`; with axis "y", only about y.
    /// </summary>
    public static void LookUpdate(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 way = (Vector3)args["looktarget"] - t.position;
        if ((string)args["axis"] == "y")
            way.y = 0;
        t.rotation = Quaternion.Lerp(t.rotation, Quaternion.LookRotation(way, Vector3.up), Part(args));
    }

    /// <summary>
    /// Turns to the Euler angles `rotation`, local with islocal; with axis "y", only their y counts.
    /// </summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        Vector3 euler = (Vector3)args["rotation"];
        Quaternion to = (string)args["axis"] == "y" ? Quaternion.Euler(0, euler.y, 0) : Quaternion.Euler(euler);
        if (args["islocal"] is true)
            t.localRotation = Quaternion.Lerp(t.localRotation, to, Part(args));
        else
            t.rotation = Quaternion.Lerp(t.rotation, to, Part(args));
    }

    /// <summary>
    /// The share of the way that this frame takes, for a move meant to last `time` seconds.
    /// </summary>
    static float Part(Hashtable args) => Math.Min(1f, Time.deltaTime / Convert.ToSingle(args["time"]));
}
