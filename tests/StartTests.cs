/*
 * Checks two behaviours from the engine host's fresh state. The first start of a manager writes a
 * default save and registers itself as the instance, and a later manager is discarded without
 * touching the save. Separately, the curve helper's samples are checked against a cubic Bezier
 * evaluated by hand.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
    static GameManager NewManager()
    {
        return new GameObject("GameManager").AddComponent<GameManager>();
    }

    [Fact]
    public void FirstStartWritesTheSaveOnceAndKeepsTheFirstManager()
    {
        EngineHost.Reset();
        EngineHost.AddScene("Empty", 9, () => { });
        EngineHost.Load("Empty");
        // Clearing PlayerPrefs makes the manager see a first start, so the defaults asserted below
        // come from it alone.
        PlayerPrefs.DeleteAll();
        GameManager first = NewManager();
        Assert.Same(first, GameManager.instance);
        Assert.Equal(300, PlayerPrefs.GetInt("Money"));
        Assert.Equal(1, PlayerPrefs.GetInt("Bladeo0"));
        Assert.Equal(0, PlayerPrefs.GetInt("Bladeo1"));
        Assert.Equal(5, PlayerPrefs.GetInt("Bladec5"));
        Assert.Equal(1, PlayerPrefs.GetInt("Map1"));
        Assert.Equal(0, PlayerPrefs.GetInt("ArenaVictory"));

        // Money is changed before the second manager starts; the closing 999 check shows a later
        // start leaves the save untouched.
        PlayerPrefs.SetInt("Money", 999);
        GameManager later = NewManager();
        // The scene is reloaded before the checks. Unity's overloaded == null then reports the
        // later manager as destroyed while the first survives.
        EngineHost.Load("Empty");
        Assert.True(later == null);
        Assert.False(first == null);
        Assert.Same(first, GameManager.instance);
        Assert.Equal(999, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void CurverSamplesTheBezierCurveThroughItsControlPoints()
    {
        var points = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 2, 0), new Vector3(4, 0, 0) };
        List<Vector3> curve = Curver.MakeSmoothCurve(points, 2);
        // Four control points with a factor of 2 give 8 samples, so sample i lies at t = i/7, from
        // 0 to 1.
        Assert.Equal(8, curve.Count);
        Assert.Equal(points[0], curve[0]);
        Assert.Equal(points[3], curve[7]);
        float t = 1f / 7, u = 1 - t;
        Vector3 expected = u * u * u * points[0] + 3 * u * u * t * points[1] + 3 * u * t * t * points[2] + t * t * t * points[3];
        Assert.True((curve[1] - expected).magnitude < 1e-4f);
        // A factor of 0.5 still yields 4 samples, one per control point here.
        Assert.Equal(4, Curver.MakeSmoothCurve(points, 0.5f).Count);
    }
}
