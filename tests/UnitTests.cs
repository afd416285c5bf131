using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UnitTests
{
    [Fact]
    public void bgScrollMovesByItsVelocityAndWrapsAtFifty()
    {
        SceneManager.scenes["Empty"] = () => { };
        Engine.Load("Empty");
        GameObject field = new GameObject("Field");
        field.AddComponent<BgScroll>().velocity = new Vector2(18f, -6f);
        field.transform.localPosition = new Vector3(50f, -10f, 2f);

        Engine.Frame(1f / 60f);

        Assert.Equal(-49.7f, field.transform.localPosition.x, 3);
        Assert.Equal(-10.1f, field.transform.localPosition.y, 3);
    }
}
