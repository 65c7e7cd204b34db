/*
 * Lays out UI items on a grid inside a RectTransform and keeps track of which items it currently
 * shows. RefreshList packs each item first-fit into a fresh Grid of cells. It converts each cell
 * position into an anchored position and size using the cell width and height (XVal, YVal),
 * animates or snaps the item there, then resizes the content to the rows used. Items from the
 * previous refresh that are missing from the new list are detached from content. A static table,
 * shared by every instance, maps items to click actions, and Grid also offers an area-bounded
 * search that grows a free rectangle from the first empty cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MetroList
{

    /// <summary>
    /// Occupancy map rebuilt on every RefreshList call; its LastYUsed sets the content height.
    /// </summary>
    private Grid grid;

    /// <summary>
    /// Column count used when the cell width is not fixed; the Columns getter ignores it when
    /// constantX is set.
    /// </summary>
    private int columns;

    /// <summary>
    /// Fixed cell width, read by XVal and Columns only when constantX is set.
    /// </summary>
    public float xVal;
    /// <summary>
    /// Fixed cell height, used by YVal only when yMatchesX is false.
    /// </summary>
    public float yVal;
    /// <summary>
    /// Vertical gap above the first row; it is added to every item's y offset and to the content
    /// height.
    /// </summary>
    public float yStart;
    private RectTransform content;

    /// <summary>
    /// When set, cells are square: YVal returns XVal.
    /// </summary>
    private bool yMatchesX;

    /// <summary>
    /// When set, the cell width is xVal and the column count follows from the content width.
    /// </summary>
    private bool constantX;


    /// <summary>
    /// Square cells with a fixed column count: the cell width is the content width divided by
    /// columns, e.g. 600 / 3 = 200, and the height matches it.
    /// </summary>
    public MetroList(int columns, float topPadding, RectTransform content)
    {
        this.columns = columns;
        this.yMatchesX = true;
        yStart = topPadding;
        this.content = content;
    }


    /// <summary>
    /// Fixed column count with a fixed cell height; the width still divides the content width.
    /// </summary>
    public MetroList(int columns, float heightOfItem, float topPadding, RectTransform content)
    {
        this.columns = columns;
        this.yVal = heightOfItem;
        yStart = topPadding;
        this.content = content;
    }

    /// <summary>
    /// Fixed cell width and height; the column count is the whole number of cells that fit across
    /// content.
    /// </summary>
    public MetroList(RectTransform content, float widthOfItem, float heightOfItem, float topPadding)
    {
        this.constantX = true;
        this.xVal = widthOfItem;
        this.yVal = heightOfItem;
        yStart = topPadding;
        this.content = content;

    }

    /// <summary>
    /// Fixed cell width with square cells; the column count comes from the content width.
    /// </summary>
    public MetroList(RectTransform content, float widthOfItem, float topPadding)
    {
        this.constantX = true;
        this.xVal = widthOfItem;
        this.yMatchesX = true;
        yStart = topPadding;
        this.content = content;
    }



    /// <summary>
    /// Reads content.rect.width on every call, so the cell width follows resizes of content. It
    /// divides by the columns field, not by Columns.
    /// </summary>
    public float XVal
    {
        get
        {
            if (constantX)
            {
                return xVal;
            }
            return content.rect.width / columns;
        }
    }


    public float YVal
    {
        get
        {
            if (yMatchesX)
            {
                return XVal;
            }
            else
            {
                return yVal;
            }
        }
    }

    /// <summary>
    /// With a fixed cell width the count is truncated: content 650 wide with cells 200 wide gives
    /// 3. The setter only changes the field, which this getter ignores when constantX is set.
    /// </summary>
    public int Columns
    {
        get
        {
            if (constantX)
            {
                return (int)(content.rect.width / xVal);
            }
            else
            {
                return columns;
            }
        }
        set
        {
            columns = value;
        }
    }

    /// <summary>
    /// Forgets which items are shown, so the next RefreshList reparents every item to content and
    /// detaches none of the earlier ones.
    /// </summary>
    public void ClearShowingCache()
    {
        currentlyShowing.Clear();

    }


    /// <summary>
    /// Items placed by the last RefreshList; the next refresh uses it to tell new items from kept
    /// ones and to find the ones to detach.
    /// </summary>
    private List<Item> currentlyShowing = new List<Item>();


    /// <summary>
    /// The order of newList sets the packing order: earlier items take the first free cells,
    /// scanning row by row, left to right.
    /// </summary>
    public void RefreshList(List<Item> newList)
    {
        List<Item> newShowingList = new List<Item>();

        // A new grid on each call, with newList.Count times Columns rows, so placements from
        // earlier refreshes do not carry over.
        grid = new Grid(Columns, newList.Count * (Columns));

        foreach (Item item in newList)
        {
            // First-fit cell for the item's top-left corner as {column, row}; FillSpace then marks
            // the whole block so later items skip it.
            int[] itemSpace = grid.GetFreeSpace(item.Width, item.Height);

            grid.FillSpace(itemSpace, item.Width, item.Height);

            // New items are attached to content; kept ones are taken out of the old list, so only
            // dropped items remain in it after the loop.
            if (!currentlyShowing.Contains(item))
            {
                item.RectTransform.SetParent(content);
            }
            else
            {
                currentlyShowing.Remove(item);
            }


            // Stops any animation from an earlier refresh so it does not keep pulling the item
            // toward an old position.
            item.CoroutineHost.StopAllCoroutines();
            // Column times cell width gives x, and the row offset below yStart, negated, gives y.
            // For column 2, row 1, cells of 200 by 200 and yStart 50: (400, -250).
            Vector2 endPos = new Vector2(itemSpace[0] * XVal, (-1 * (yStart + (itemSpace[1] * YVal))));

            // Unity cannot start a coroutine on an inactive object, so hidden items are placed at
            // once.
            if (item.CoroutineHost.gameObject.activeInHierarchy)
            {
                item.CoroutineHost.StartCoroutine(animateItem(item, endPos));
            }
            else
            {
                item.RectTransform.anchoredPosition = endPos;
            }


            // Size in pixels is the item's cell span times the cell size, e.g. 2 by 1 cells of 200
            // gives 400 by 200.
            item.RectTransform.sizeDelta = new Vector2(item.Width * XVal, item.Height * YVal);


            item.LastHost = this;



            newShowingList.Add(item);

        }


        // What is left are items shown before but missing from newList; they are detached from
        // content.
        foreach (Item item in currentlyShowing)
        {
            item.RectTransform.SetParent(null);
        }

        currentlyShowing = newShowingList;


        // Height covers the used rows plus the top padding: 3 rows of 200 with yStart 50 gives
        // 650. The width is kept.
        content.sizeDelta = new Vector2(content.sizeDelta.x, ((grid.LastYUsed) * YVal) + yStart);


    }


    /// <summary>
    /// Waits one frame first; then an item whose x is below -5 starts from the right edge of
    /// content at y yStart. Each frame moves it 3.5 × deltaTime of the remaining distance, about 6%
    /// at 60 fps, until its position equals newPos, which Unity's Vector2 comparison treats as a
    /// near match.
    /// </summary>
    IEnumerator animateItem(Item i, Vector2 newPos)
    {
        yield return null;
        if (i.RectTransform.anchoredPosition.x < -5)
        {
            i.RectTransform.anchoredPosition = new Vector2(content.rect.width, yStart);
        }
        while (newPos != i.RectTransform.anchoredPosition)
        {
            i.RectTransform.anchoredPosition = Vector2.Lerp(i.RectTransform.anchoredPosition, newPos, 3.5f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }


    /// <summary>
    /// Shared by all MetroList instances and kept for the life of the program; each item holds at
    /// most one action.
    /// </summary>
    static Dictionary<Item, UnityAction> itemClicks = new Dictionary<Item, UnityAction>();

    /**
     * Handles item clicking
     */

    public static void SetClickForItem(Item item, UnityAction action)
    {
        // Adds the action, or replaces the one already stored for this item.
        if (!itemClicks.ContainsKey(item))
        {
            itemClicks.Add(item, action);
        }
        else
        {
            itemClicks[item] = action;
        }


    }

    public static void RemoveClickForItem(Item item)
    {
        if (itemClicks.ContainsKey(item))
        {
            itemClicks.Remove(item);
        }
    }

    /// <summary>
    /// Does nothing for an item with no stored action.
    /// </summary>
    public static void CallClickForItem(Item item)
    {
        if (itemClicks.ContainsKey(item))
        {
            itemClicks[item].Invoke();
        }
    }





    /// <summary>
    /// Width and Height are sizes in grid cells, not pixels. CoroutineHost runs the move animation,
    /// and LastHost receives the list that last placed the item.
    /// </summary>
    public interface Item
    {
        int Height { get; }
        int Width { get; }
        RectTransform RectTransform { get; }

        MonoBehaviour CoroutineHost { get; }

        MetroList LastHost { set; }

        void InvokeOnClick();
    }

    /// <summary>
    /// Occupancy of cells indexed as spaces[column][row]; true means taken.
    /// </summary>
    public class Grid
    {
        bool[][] spaces;


        public Grid(int columns, int rows)
        {
            // Every column gets the same row count.
            spaces = new bool[columns][];
            for (int i = 0; i < spaces.GetLength(0); i++)
            {
                spaces[i] = new bool[rows];
            }
        }

        /// <summary>
        /// The rows used in column 0, which is the index of its first free row, or 0 when column 0
        /// is full.
        /// Gaps in other columns do not count.
        /// </summary>
        public int LastYUsed
        {
            get
            {
                for (int y = 0; y < spaces[0].Length; y++)
                {
                    if (spaces[0][y] == false)
                    {
                        return y;
                    }
                }
                return 0;
            }
        }

        /*
         * Width is the amount on the X, Height is the amount on the Y
         */
        public int[] GetFreeSpace(int width, int height)
        {
            // Scans rows top to bottom and each row left to right, returning {x, y} for the first
            // free cell where the whole width by height block is inside the grid and free, or null
            // if there is none. Example: with 3 columns, only (0,0) taken and a 2 by 1 item, the
            // result is {1, 0}. A width or height of 0 makes the block check pass at the first
            // free cell.
            for (int y = 0; y < spaces[0].Length; y++)
            {
                for (int x = 0; x < spaces.Length; x++)
                {

                    if (spaces[x][y] == false)
                    {
                        bool works = true;
                        for (int xi = 0; xi < width; xi++)
                        {
                            for (int yi = 0; yi < height; yi++)
                            {
                                if (x + xi >= spaces.Length || y + yi >= spaces[0].Length || spaces[x + xi][y + yi] == true)
                                {
                                    works = false;
                                    break;
                                }
                            }
                        }

                        if (works == true)
                        {
                            return new int[] { x, y };
                        }
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// Marks the block starting at space as taken. No bounds are checked here, so space should
        /// come from GetFreeSpace with the same size.
        /// </summary>
        public void FillSpace(int[] space, int width, int height)
        {
            for (int xi = 0; xi < width; xi++)
            {
                for (int yi = 0; yi < height; yi++)
                {
                    spaces[space[0] + xi][space[1] + yi] = true;
                }
            }
        }

        /**
         * Returns x y width height for top left of MaxArea.
         */
        public int[] GetFreeSpace(float MaxArea)
        {
            // Starting at the first free cell in row-major order, grows a rectangle one side at a
            // time while width times height stays at most MaxArea, and returns {x, y, width,
            // height}, or null when no cell is free. A MaxArea below 1 still yields a 1 by 1
            // rectangle.
            for (int yi = 0; yi < spaces[0].Length; yi++)
            {
                for (int xi = 0; xi < spaces.Length; xi++)
                {
                    if (spaces[xi][yi] == false)
                    {
                        int width = 1;
                        int height = 1;


                        // Growth steps start at one fifteenth of the column count, at least 1: 30
                        // columns give 2. A step that runs into the edge or a taken cell drops to
                        // 1 before the right or bottom side counts as blocked.
                        int incX = Mathf.Max(1, spaces.Length / 15);
                        int incY = incX;

                        bool hitRightWall = false;
                        bool hitBottomWall = false;
                        int lastWidth = width;
                        int lastHeight = height;

                        // True when the last growth added width. After a collision it decides
                        // which side is blocked; otherwise growth alternates to the other side.
                        bool incXLast = true;

                        while (width * height <= MaxArea)
                        {
                            bool foundWall = false;

                            // Checks the rightmost column of the rectangle; a taken or
                            // out-of-range cell undoes the last growth.
                            for (int y = 0; y < height; y++)
                            {
                                if (xi + width - 1 >= spaces.Length || yi + y >= spaces[xi + width - 1].Length || spaces[xi + width - 1][yi + y] == true)
                                {
                                    width = lastWidth;
                                    height = lastHeight;
                                    if (incXLast)
                                    {
                                        if (incX == 1)
                                        {
                                            hitRightWall = true;
                                        }
                                        else
                                        {
                                            incX = 1;
                                        }
                                    }
                                    else
                                    {
                                        if (incY == 1)
                                        {
                                            hitBottomWall = true;
                                        }
                                        else
                                        {
                                            incY = 1;
                                        }
                                    }
                                    foundWall = true;
                                    break;
                                }
                            }



                            if (!foundWall)
                            {
                                // Checks the bottom row; a hit here blocks the side grown last at
                                // once, without retrying at step 1.
                                for (int x = 0; x < width; x++)
                                {
                                    if (xi + x >= spaces.Length || yi + height - 1 >= spaces[xi + x].Length || spaces[xi + x][yi + height - 1] == true)
                                    {
                                        width = lastWidth;
                                        height = lastHeight;
                                        if (incXLast)
                                        {
                                            hitRightWall = true;
                                        }
                                        else
                                        {
                                            hitBottomWall = true;
                                        }
                                        foundWall = true;
                                        break;
                                    }
                                }
                            }


                            lastWidth = width;
                            lastHeight = height;

                            // With the right side blocked, only height can grow; the loop stops
                            // when the bottom is blocked too or when one more row would exceed
                            // MaxArea.
                            if (hitRightWall)
                            {
                                if (hitBottomWall)
                                {
                                    break;
                                }
                                if (width * (height + 1) > MaxArea)
                                {
                                    break;
                                }
                                incXLast = false;
                                height += incY;
                                continue;
                            }


                            if (hitBottomWall)
                            {
                                if (hitRightWall)
                                {
                                    break;
                                }

                                if (height * (width + 1) > MaxArea)
                                {
                                    break;
                                }
                                incXLast = true;
                                width += incX;
                                continue;
                            }


                            // With neither side blocked, it grows the side not grown last, falling
                            // back to the other side and lowering each step to 1 before giving up.
                            // Trace with MaxArea 4 and a step of 1: 1×1 grows to 1 wide, 2 high,
                            // then to 2×2. Both 3×2 and 2×3 then exceed 4, so {x, y, 2, 2} is
                            // returned.
                            while (true)
                            {
                                if (incXLast)
                                {
                                    if (((height + incY) * width) <= MaxArea)
                                    {
                                        height += incY;

                                        incXLast = false;
                                        break;
                                    }

                                    if (incY != 1)
                                    {
                                        incY = 1;
                                        continue;
                                    }


                                    if (height * (width + incX) <= MaxArea)
                                    {
                                        width += incX;
                                        incXLast = true;
                                        break;
                                    }

                                    if (incX != 1)
                                    {
                                        incX = 1;
                                        continue;
                                    }


                                    return new int[] { xi, yi, width, height };
                                }
                                else
                                {

                                    if (height * (width + incX) <= MaxArea)
                                    {
                                        width += incX;
                                        incXLast = true;
                                        break;
                                    }

                                    if (incX != 1)
                                    {
                                        incX = 1;
                                        continue;
                                    }


                                    if (((height + incY) * width) <= MaxArea)
                                    {
                                        height += incY;

                                        incXLast = false;
                                        break;
                                    }

                                    if (incY != 1)
                                    {
                                        incY = 1;
                                        continue;
                                    }


                                    return new int[] { xi, yi, width, height };
                                }

                            }





                        }
                        // Reached when the walls stop the growth. Returns x, y, width and height.
                        return new int[] { xi, yi, width, height };
                    }
                }
            }
            return null;
        }
    }


}
