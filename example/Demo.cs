// The two DOTween demo scenes, built in code: cubes with the Basics or the Sequences component.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Demo
{
    /// <summary>
    /// Only the two cubes are returned, not the host, so Play prints just their transforms.
    /// </summary>
    public static Transform[] LoadBasics()
    {
        GameObject cubeA = new GameObject("cubeA");
        GameObject cubeB = new GameObject("cubeB");
        cubeA.transform.position = new Vector3(2, 1, 0);
        cubeB.transform.position = new Vector3(2, -2, 0);
        GameObject host = new GameObject("Basics");
        Basics basics = host.AddComponent<Basics>();
        basics.cubeA = cubeA.transform;
        basics.cubeB = cubeB.transform;
        // All three objects are handed to LoadScene in one array, so the host and the cubes it
        // refers to enter the scene together.
        SceneManager.LoadScene(new[] { cubeA, cubeB, host });
        return new[] { cubeA.transform, cubeB.transform };
    }

    public static Transform[] LoadSequences()
    {
        GameObject cube = new GameObject("cube");
        cube.transform.position = new Vector3(-2, 0, 0);
        GameObject host = new GameObject("Sequences");
        host.AddComponent<Sequences>().target = cube.transform;
        SceneManager.LoadScene(new[] { cube, host });
        return new[] { cube.transform };
    }

    // Plays the scene and prints the cubes every half second.
    public static void Play(Transform[] cubes, float seconds, TextWriter output)
    {
        // The bound is inclusive and 0.5 adds exactly in float, so 4 seconds prints nine lines,
        // t=0.0 to t=4.0, each taken before the next half second runs.
        for (float t = 0; t <= seconds; t += 0.5f)
        {
            // Invariant formatting keeps the time as 0.5 even where the culture's decimal mark is
            // a comma.
            output.WriteLine(FormattableString.Invariant($"t={t:0.0}s ") + string.Join("  ", cubes.Select(c =>
                c.gameObject.name + " position " + c.position + " rotation " + c.eulerAngles + " scale " + c.localScale)));
            Player.Run(0.5f);
        }
    }
}
