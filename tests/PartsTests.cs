/*
 * Checks assorted pieces: the first-run tutorial and its shrink into the Info button, and the
 * camera's two views with how tower points answer in each. It also checks the wheel's arrow-key
 * spin, the MaterialFactory cache, and MetroList's layout, animation, click handlers and Grid.
 * Scenes are loaded with Play.Fresh or Play.OnMap and driven by script. MetroList and Grid are
 * also built and called directly. Positions are read after the animation has settled or, for
 * hidden items, at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>The tutorial, the camera, the wheel, the material factory and MetroList.</summary>
public class PartsTests
{
    [Fact]
    public void TutorialOpensOnTheFirstRunOnlyAndShrinksIntoTheInfoButton()
    {
        Play.Fresh("Grassland");
        Assert.True(Play.Open("Help") && Play.Open("Shadow"));
        Transform help = Play.Find<Transform>("Help"), info = Play.Find<Transform>("Info");
        Vector3 start = help.position;
        Play.Do("click Tutorial closeScreen\nwait 0.5");
        Assert.InRange(help.localScale.x, 0.4f, 0.6f);
        // Halfway through closing, the help is about half size and about halfway from its start to
        // the Info button, and Info's alpha is about half.
        Assert.InRange(Vector3.Distance(help.position, start) / Vector3.Distance(info.position, start), 0.4f, 0.6f);
        Assert.InRange(Play.Find<Image>("Info").color.a, 0.4f, 0.6f);
        Play.Do("wait 0.6");
        Assert.False(Play.Open("Help") || Play.Open("Shadow"));
        Play.Do("click Tutorial openScreen");
        Assert.True(Play.Open("Help"));
        Assert.Equal(1f, help.localScale.x);
        Assert.Equal(start, help.position);
        // After a restart the help stays closed, so it opens on the first run only.
        Play.Do("click Map restart\nwait 1.1");
        Assert.False(Play.Open("Help"));
    }

    [Fact]
    public void CameraSwitchesViewsTurnsOnADragAndTowerPointsAnswerPressOrRelease()
    {
        Play.OnMap();
        Transform cam = Play.Find<Transform>("Camera"), rig = Play.Find<Transform>("CameraRig");
        GameObject point = Play.Find<Transform>("Point1").gameObject;
        // In the starting view the drag leaves the rig's yaw at 0, and a point answers the press
        // (OnMouseDown) but not the release.
        Play.Do("touch 20 0.5");
        Assert.Equal(0f, rig.eulerAngles.y);
        point.SendMessage("OnMouseUpAsButton");
        Assert.False(Play.Open("BuyView"));
        point.SendMessage("OnMouseDown");
        Assert.True(Play.Open("BuyView"));

        Play.Do("click Map closePopUpUI\nclick CameraRig switchMode");
        Assert.Equal(new Vector3(0, 6, -8), cam.position);
        Assert.Equal(35f, cam.eulerAngles.x, 3);
        Play.Do("touch 5 0.5");
        Assert.Equal(0f, rig.eulerAngles.y);
        // In the angled view the touch with 5 leaves the rig still, while the one with 20 turns it
        // by 60. Here the release opens BuyView and the press does not.
        Play.Do("touch 20 0.5");
        Assert.Equal(60f, rig.eulerAngles.y, 2);
        point.SendMessage("OnMouseDown");
        Assert.False(Play.Open("BuyView"));
        point.SendMessage("OnMouseUpAsButton");
        Assert.True(Play.Open("BuyView"));
        Play.Do("touch 20 0.5\ntap Point2\nclick Pinigun InvokeOnClick\nwait 0.1");
        Assert.Equal(60f, rig.eulerAngles.y, 2);
        Assert.Same(Play.Find<TowerGun>().home, Play.Find<Map>().TowerPoints[0]);

        Play.Do("click CameraRig switchMode");
        Assert.Equal(new Vector3(0, 10, 0), cam.position);
        Assert.Equal(0f, rig.eulerAngles.y);
    }

    [Fact]
    public void ArrowKeysSpinTheWheelAndTheMotionAmountIsClamped()
    {
        Play.Fresh("Wheel");
        Rigidbody wheel = Play.Find<Rigidbody>("Wheel");
        Material material = Play.Find<MeshRenderer>("Wheel").material;
        int motion = Shader.PropertyToID("_MotionAmount");
        // Up arrow builds angular velocity at −10 a second: after 1 second the x velocity is −10
        // and the motion amount is 0.1, the opposite sign. After 3 seconds the amount is held at
        // 0.25.
        Play.Do("key UpArrow 1");
        Assert.Equal(-10f, wheel.angularVelocity.x, 2);
        Assert.Equal(0.1f, material.GetFloat(motion), 3);
        Play.Do("key UpArrow 2");
        Assert.Equal(0.25f, material.GetFloat(motion));
        // Thirteen seconds up would reach −130 but stops at −100. Thirteen seconds down from there
        // gives −100 + 130 = 30, with the motion amount held at −0.25.
        Play.Do("key UpArrow 10");
        Assert.Equal(-100f, wheel.angularVelocity.x, 2);
        Play.Do("key DownArrow 13");
        Assert.Equal(30f, wheel.angularVelocity.x, 2);
        Assert.Equal(-0.25f, material.GetFloat(motion));
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShaderUntilDisposed()
    {
        Shader.Provide("Hidden/Post FX/Uber");
        MaterialFactory factory = new MaterialFactory();
        // Materials are named "PostFX - " plus the last part of the shader name, and are marked
        // DontSave.
        Material uber = factory.Get("Hidden/Post FX/Uber");
        Assert.Equal("PostFX - Uber", uber.name);
        Assert.Equal(HideFlags.DontSave, uber.hideFlags);
        Assert.Same(uber, factory.Get("Hidden/Post FX/Uber"));
        // A shader not yet provided makes Get throw ArgumentException, and the same name works
        // once it is provided.
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Grain"));
        Shader.Provide("Hidden/Post FX/Grain");
        Assert.Equal("PostFX - Grain", factory.Get("Hidden/Post FX/Grain").name);

        // Dispose destroys the cached material within a frame, and the next Get builds a new one.
        factory.Dispose();
        Play.Do("wait 0.02");
        Assert.True(uber == null);
        Material again = factory.Get("Hidden/Post FX/Uber");
        Assert.False(again == null);
        Assert.NotSame(uber, again);
    }

    /// <summary>The animation eases items in until float steps stall, a hair from their place.</summary>
    static void Near(Vector2 expected, Vector2 actual) { Assert.InRange(Vector2.Distance(expected, actual), 0, 0.001f); }

    [Fact]
    public void MetroListLaysItemsOutFirstFitInEachSizingModeAndAnimatesThemIntoPlace()
    {
        Play.Fresh("Grassland");
        RectTransform content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
        content.sizeDelta = new Vector2(600, 0);
        TowerCard first = UnityEngine.Object.Instantiate(Resources.Load<TowerCard>("TowerCard")), second = UnityEngine.Object.Instantiate(first);
        BuyMoreSpaces more = UnityEngine.Object.Instantiate(Resources.Load<BuyMoreSpaces>("MoreSpaces"));

        // Square cells of 600 / 6: the 3-wide cards and the 2-wide card fill rows first-fit.
        MetroList list = new MetroList(6, 10f, content);
        // With 100-wide cells, the first card takes 300 and the 2-wide item fits beside it at x
        // 300. The second card does not fit in the one cell left, so it starts row two at y −110.
        // Rows begin 10 down, so the content height is 10 + 2 × 100 = 210.
        list.RefreshList(new List<MetroList.Item> { first, more, second });
        Assert.Same(content, more.transform.parent);
        Play.Do("wait 6");
        Near(new Vector2(0, -10), first.RectTransform.anchoredPosition);
        Near(new Vector2(300, -10), more.RectTransform.anchoredPosition);
        Near(new Vector2(0, -110), second.RectTransform.anchoredPosition);
        Assert.Equal(new Vector2(200, 100), more.RectTransform.sizeDelta);
        Assert.Equal(1f, first.transform.localScale.x);
        Assert.Equal(210f, content.sizeDelta.y);

        // An item left out of the refresh is unparented, and the two cards swap places.
        list.RefreshList(new List<MetroList.Item> { second, first });
        Assert.Null(more.transform.parent);
        Play.Do("wait 6");
        Near(new Vector2(0, -10), second.RectTransform.anchoredPosition);
        Near(new Vector2(300, -10), first.RectTransform.anchoredPosition);

        // The other sizing modes, with a hidden item placed at once.
        more.gameObject.SetActive(false);
        // Each sizing mode gives cells of its own shape. The hidden item, two cells wide, lands at
        // the start of the second row. Its size and place can be read without waiting.
        foreach ((MetroList mode, Vector2 size, Vector2 place) in new[]
        {
            (new MetroList(4, 50f, 0f, content), new Vector2(300, 50), new Vector2(0, -50)),
            (new MetroList(content, 200f, 40f, 5f), new Vector2(400, 40), new Vector2(0, -45)),
            (new MetroList(content, 150f, 0f), new Vector2(300, 150), new Vector2(0, -150)),
        })
        {
            mode.RefreshList(new List<MetroList.Item> { first, more });
            Assert.Equal(size, more.RectTransform.sizeDelta);
            Assert.Equal(place, more.RectTransform.anchoredPosition);
        }
        // An active item under a hidden list is placed at once too.
        content.gameObject.SetActive(false);
        new MetroList(content, 150f, 0f).RefreshList(new List<MetroList.Item> { more, first });
        Assert.Equal(new Vector2(0, -150), first.RectTransform.anchoredPosition);

        int clicks = 0;
        MetroList.SetClickForItem(first, () => clicks++);
        MetroList.CallClickForItem(first);
        // Setting a click again replaces the earlier one and removing it silences the item: 1 + 10
        // = 11.
        MetroList.SetClickForItem(first, () => clicks += 10);
        MetroList.CallClickForItem(first);
        MetroList.RemoveClickForItem(first);
        MetroList.CallClickForItem(first);
        Assert.Equal(11, clicks);
    }

    [Fact]
    public void GridFindsTheFreeRectangleWithinTheAreaAndTheWalls()
    {
        MetroList.Grid grid = new MetroList.Grid(4, 3);
        // The results read as column, row, width and height. On an empty 4 × 3 grid, asking for 4
        // gives 2 × 2 at the origin. After filling 2 × 1 at the origin, asking for 6 gives 2 × 3
        // at column 2. A 2 × 2 grid caps a request for 6 at 2 × 2, and a 4-high grid answers 10
        // with 2 × 4.
        Assert.Equal(new[] { 0, 0, 2, 2 }, grid.GetFreeSpace(4f));
        grid.FillSpace(new[] { 0, 0 }, 2, 1);
        Assert.Equal(new[] { 2, 0, 2, 3 }, grid.GetFreeSpace(6f));
        Assert.Equal(new[] { 0, 0, 2, 2 }, new MetroList.Grid(2, 2).GetFreeSpace(6f));
        Assert.Equal(new[] { 0, 0, 2, 4 }, new MetroList.Grid(45, 4).GetFreeSpace(10f));
        grid.FillSpace(new[] { 0, 0 }, 4, 3);
        // On a full grid no space is found.
        Assert.Null(grid.GetFreeSpace(1f));
    }
}
