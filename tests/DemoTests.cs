using System;
using UnityEngine;
using Xunit;

public class DemoTests
{
    static void Near(Vector3 expected, Vector3 actual)
    {
        Vector3 d = expected - actual;
        Assert.True(Math.Abs(d.x) + Math.Abs(d.y) + Math.Abs(d.z) < 0.001f, "expected " + expected + ", was " + actual);
    }

    [Fact]
    public void BasicsMovesBothCubesByTheirOffsetAndBackOverAndOver()
    {
        Transform[] cubes = Demo.LoadBasics();
        Vector3 a = cubes[0].position;
        Vector3 b = cubes[1].position;
        Vector3 by = new Vector3(-2, 2, 0);
        Player.Run(1);
        Near(a + by, cubes[0].position);
        Near(b + by, cubes[1].position);
        Player.Run(1);
        Near(a, cubes[0].position);
        Near(b, cubes[1].position);
        Player.Run(3);
        Near(a + by, cubes[0].position);
        Near(b + by, cubes[1].position);
    }

    [Fact]
    public void SequencesRisesTurnsSquashesAndSlidesFourTimesBackAndForth()
    {
        Transform cube = Demo.LoadSequences()[0];
        Vector3 start = cube.position;
        Player.Run(1);
        Near(new Vector3(start.x + 3, 2), cube.position);
        Near(new Vector3(0, 135, 0), cube.eulerAngles);
        Near(Vector3.one, cube.localScale);
        Player.Run(1);
        Near(new Vector3(start.x + 4, 2), cube.position);
        Near(new Vector3(1, 0.2f, 1), cube.localScale);
        Player.Run(2);
        Near(start, cube.position);
        Near(Vector3.zero, cube.eulerAngles);
        Player.Run(2);
        Near(new Vector3(start.x + 4, 2), cube.position);
        Player.Run(3);
        Near(start, cube.position);
        Near(Vector3.one, cube.localScale);
    }
}
