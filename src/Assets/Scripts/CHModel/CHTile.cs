/*
 * Models one square cell of a dots-and-lines board. Each tile holds four dots and four edge lines,
 * reuses its left and top neighbours' dots and lines after linking, and turns single-finger
 * touches into line moves. A touch that begins picks an edge into static selection state shared by
 * all tiles. Ending the touch on the same tile commits the line for the current player, reports it
 * to CHGameController, re-evaluates this tile and its neighbours, and scores any tile that closed.
 * The player is switched only when no tile closed.
 */
using UnityEngine;
using UnityEngine.UI;

using CHNetwork;

namespace CHModel
{
    public class CHTile : MonoBehaviour
    {
        public const string DidCloseEvent = "CHTileDidCloseEvent";
        public const string DidBecomeClosableEvent = "CHTileDidBecomeClosableEvent";

        /// <summary>
        /// Global input switch for every tile. While a temporary state saved by
        /// UpdateUserInteractionState is pending, setting this also overwrites the saved value, so
        /// a later ReverteUserInteractionState restores the newly set value rather than the older
        /// one.
        /// </summary>
        public static bool UserInteractionEnabled
        {
            get
            {
                return userInteractionEnabled;
            }
            set
            {
                // Save the new state
                userInteractionEnabled = value;

                // Update saved state if not requesting temporary change
                if(interactionState != INTERACTION_READONLY)
                {
                    interactionState = value ? INTERACTION_ENABLED : INTERACTION_DISABLED;
                }
            }
        }

        /// <summary>
        /// Neighbour links, null at the board edge. Only LinkLeftTile and LinkTopTile set them, and
        /// each sets both sides of the pair.
        /// </summary>
        public CHTile Top { get; private set; }
        public CHTile Right { get; private set; }
        public CHTile Bottom { get; private set; }
        public CHTile Left { get; private set; }

        /// <summary>
        /// Number of selected lines as of the last EvaluateState call, from 0 to 4.
        /// </summary>
        public int NumberOfSelectedEdges { get; private set; }

        public CHTileState State
        {
            get
            {
                return state;
            }
        }

        public int Index 
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public Image Background;
        /// <summary>
        /// Indexed by casting CHDotIndex and CHEdge values. After linking, some entries point at a
        /// neighbour's objects, so one dot or line can belong to two tiles.
        /// </summary>
        [SerializeField] private Button[] Dots = new Button[4];
        [SerializeField] private CHLine[] Lines = new CHLine[4];

        private CHTileState state;
        private int index;
        private RectTransform rectTransform; 

        // static properties
        private static byte interactionState = INTERACTION_READONLY;
        /// <summary>
        /// Selection state shared by all tiles. currentSelection holds the last committed line and
        /// the colour to restore when its highlight is removed; currentLine, currentEdge and
        /// currentIndex describe the line picked by a touch that has not ended yet.
        /// </summary>
        private static LineTuple currentSelection = LineTuple.empty;
        private static CHLine currentLine = null;
        private static CHEdge currentEdge = CHEdge.Top;
        private static int currentIndex = 0;
        private static bool userInteractionEnabled = false;

        private void Awake()
        {
            Top = null;
            Right = null;
            Bottom = null;
            Left = null;
        }

        private void Start()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        private void Update ()
        {
            if(state == CHTileState.Closed || !UserInteractionEnabled)
            {
                return;
            }

            // Any touch count other than one drops the pending pick, so a second finger cancels a
            // selection in progress.
            var validInput = Input.touchCount == 1;

            if(!validInput)
            {
                if(currentLine)
                {
                    currentLine.MarkSelection(false);
                    currentLine = null;
                }
                return;
            }

            var touch = Input.touches[0];
            var phase = touch.phase;
            var position = touch.position;

            // Every open tile runs this each frame; only the tile whose rectangle contains the
            // touch handles it.
            if(!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, position, Camera.main))
            {
                return;
            }

            if(phase == TouchPhase.Began)
            {
                var localPoint = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, position, Camera.main, out localPoint);

                SelectLineAtLocation(localPoint);
            }
            else if(phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
            {
                // Commits only when the touch ends on the same tile that made the pick, since
                // currentIndex records the Index of the picking tile.
                if(currentLine && currentIndex == index)
                {
                    var controller = CHController.CHGameController.Instance;
                    var player = controller.CurrentPlayer;
                
                    if(player && player.HasTurn)
                    {
                        // The previously committed line gets its stored colour back and loses its
                        // highlight before the new line becomes the last move.
                        if(currentSelection.first)
                        {
                            currentSelection.first.Color = currentSelection.second;
                            currentSelection.first.HighlightEnabled = false;
                        }

                        currentLine.SetSelection(true);
                        // The committed line stays highlighted only in two-player mode.
                        currentLine.HighlightEnabled = CHController.CHGameController.GameMode == CHController.CHGameMode.TwoPlayers;
                        currentLine.Color = player.Color;


                        currentSelection.first = currentLine;
                        currentSelection.second = player.Color;

                        currentLine = null;

                        controller.PlayerDidMakeSelection(currentIndex, currentEdge);

                        EvaluateState();

                        // A move that closes any tile keeps the same player. Switching happens
                        // only when neither this tile nor a neighbour closed.
                        var shouldSwitchPlayer = true;

                        if(state == CHTileState.Closed)
                        {
                            player.Score++;

                            CloseTile(player.FillColor);
                            EventManager.TileEvents.TriggerEvent(DidCloseEvent, this);

                            shouldSwitchPlayer = false;
                        }

                        // Neighbours share the committed line, so each open neighbour is
                        // re-evaluated. One line can close two tiles, and each closed tile scores
                        // a point.
                        CHTile[] neighbours = {Top, Right, Bottom, Left};

                        foreach(var neighbour in neighbours)
                        {
                            if(!neighbour || neighbour.state == CHTileState.Closed)
                            {
                                continue;
                            }

                            neighbour.EvaluateState();

                            if(neighbour.state == CHTileState.Closed)
                            {
                                shouldSwitchPlayer = false;

                                player.Score++;

                                neighbour.CloseTile(player.FillColor);
                                EventManager.TileEvents.TriggerEvent(DidCloseEvent, neighbour);
                            }
                        }

                        if(shouldSwitchPlayer)
                        {
                            controller.SwitchPlayer();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales the touch to the tile size, with y negated so that it grows downward, then picks
        /// an edge from the region that was hit. Example: a 100 by 100 tile touched at local point
        /// (50, -10) gives posX 0.5 and posY 0.1, so the Top line is picked. Touches just left of
        /// or just above the tile pick the left neighbour's top line or the top neighbour's bottom
        /// line.
        /// </summary>
        private void SelectLineAtLocation(Vector2 localPoint)
        {
            var posX = localPoint.x / rectTransform.sizeDelta.x;
            var posY = -(localPoint.y / rectTransform.sizeDelta.y);

            // Near the right or bottom side, a tile that has both right and bottom neighbours
            // ignores the touch and leaves those regions to the neighbouring tiles.
            if(posX > 0.7 || posY > 0.7)
            {
                if(Right && Bottom)
                {
                    return;
                }
            }

            CHLine line = null;
            var lineEdge = CHEdge.Top;

            const float availableOffset = 0.2f;

            if(posX > availableOffset && Mathf.Abs(posY) < availableOffset)
            {
                lineEdge = CHEdge.Top;
                line = Lines[(int)lineEdge];
            }
            else if(posX < -availableOffset && Mathf.Abs(posY) < availableOffset)
            {
                if(Left)
                {
                    lineEdge = CHEdge.Top;
                    line = Left.Lines[(int)lineEdge];
                }
            }
            else if(posY > availableOffset && Mathf.Abs(posX) < availableOffset)
            {
                lineEdge = CHEdge.Left;
                line = Lines[(int)lineEdge];
            }
            else if(posY < -availableOffset && Mathf.Abs(posX) < availableOffset)
            {
                if(Top)
                {
                    lineEdge = CHEdge.Bottom;
                    line = Top.Lines[(int)lineEdge];
                }
            }
            else if(posX > 0.6f && posY > 0.3f && posY < 0.7f)
            {
                // Right edge region: posX above 0.6 and posY between 0.3 and 0.7.
                lineEdge = CHEdge.Right;
                line = Lines[(int)lineEdge];
            }
            else if(posX > 0.0f && posX < 0.6f && posY > 0.7f)
            {
                // Bottom edge region: posY above 0.7 with posX between 0 and 0.6. A point that
                // matches no region leaves line null, and nothing is picked.
                lineEdge = CHEdge.Bottom;
                line = Lines[(int)lineEdge];
            }

            // MarkSelection(true) must succeed before the pick replaces the previous pending line,
            // whose mark is then cleared.
            if(line && line.MarkSelection(true))
            {
                if(currentLine)
                {
                    currentLine.MarkSelection(false);
                }

                currentLine = line;
                currentEdge = lineEdge;
                currentIndex = Index;
            }
        }

        /// <summary>
        /// Counts the selected lines. Three of four sets CanClose, four sets Closed, and fewer
        /// leaves the state as it was. DidBecomeClosableEvent fires only when an EventManager has
        /// already been found, since IsAvailable does not search the scene.
        /// </summary>
        public void EvaluateState()
        {
            if(state == CHTileState.Closed)
            {
                return;
            }

            var count = 0;

            foreach(var line in Lines)
            {
                count += line.Selected ? 1 : 0;
            }

            // Example: with three selected lines and state Open, triggerEvent is true and state
            // becomes CanClose; a second call with the same lines fires nothing.
            var triggerEvent = count == Lines.Length - 1 && state != CHTileState.CanClose;

            state = count == Lines.Length ? CHTileState.Closed : state;
            state = count == Lines.Length - 1 ? CHTileState.CanClose : state;

            // Update the number of selected edges
            NumberOfSelectedEdges = count;

            // Fire close tile event
            if(EventManager.IsAvailable && triggerEvent)
            {
                EventManager.TileEvents.TriggerEvent(DidBecomeClosableEvent, this);
            }
        }

        /// <summary>
        /// Before the tile is filled, the last committed line gets its stored colour back, loses
        /// its highlight and is forgotten.
        /// </summary>
        private void CloseTile(Color color)
        {
            if(currentSelection.first)
            {
                currentSelection.first.Color = currentSelection.second;
                currentSelection.first.HighlightEnabled = false;
                currentSelection.first = null;
            }

            Close(color);
        }

        /// <summary>
        /// Only shows the coloured background; the tile's state is not changed.
        /// </summary>
        public void Close(Color color)
        {
            Background.color = color;
            Background.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears every line, hides the background and reopens the tile. It also clears the
        /// selection state shared with all other tiles. A tile with no lines is left untouched.
        /// </summary>
        public void Reset()
        {
            if(Lines.Length == 0)
            {
                return;
            }

            foreach(var line in Lines)
            {
                line.Reset();
            }

            Background.gameObject.SetActive(false);

            state = CHTileState.Open;
            NumberOfSelectedEdges = 0;

            currentSelection = LineTuple.empty;
            currentLine = null;
            currentEdge = CHEdge.Top;
        }

        public void DotWillSelectAtIndex(CHDotIndex index)
        {
            Debug.Log("Dot Will Select At " + index);

            // Check for the dot that does not have an associated line
            if(index == CHDotIndex.BottomRight)
            {
                // Selecting that dot marks this tile's bottom line as pending.
                var line = Lines[(int)CHEdge.Bottom];
                line.MarkSelection(true);
            }
        }

        public void DotDidSelectAtIndex(CHDotIndex index)
        {
            Debug.Log("Dot Did Select At " + index);
        }

        /// <summary>
        /// Invalid indices return null instead of indexing the arrays.
        /// </summary>
        public Button DotAtIndex(CHDotIndex index)
        {
            return index.IsValid() ? Dots[(int)index] : null;
        }

        public CHLine LineAtEdge(CHEdge edge)
        {
            return edge.IsValid() ? Lines[(int)edge] : null;
        }

        /// <summary>
        /// Makes this tile reuse the left tile's right-side dots and right line as its own left
        /// side, destroying its own copies, so a line selected from either tile is the same object.
        /// Each pair is compared first, so linking the same tiles twice does not destroy a shared
        /// object.
        /// </summary>
        public void LinkLeftTile(CHTile tile)
        {
            if(tile == null)
            {
                Debug.Log("Error: Can not link null tile.");
                return;
            }

            // Fetch relevant dots and line references
            var top_dt_l = tile.Dots[(int)CHDotIndex.TopRight];
            var btm_dt_l = tile.Dots[(int)CHDotIndex.BottomRight];
            var middleL = tile.Lines[(int)CHEdge.Right];

            var top_dt_r = Dots[(int)CHDotIndex.TopLeft];
            var btm_dt_r = Dots[(int)CHDotIndex.BottomLeft];
            var middleR = Lines[(int)CHEdge.Left];

            // Replace the current tile (right tile) references and destroy old connections
            if(top_dt_l != top_dt_r)
            {
                DestroyObject(top_dt_r.gameObject);
                Dots[(int)CHDotIndex.TopLeft] = top_dt_l;
            }

            if(btm_dt_l != btm_dt_r)
            {
                DestroyObject(btm_dt_r.gameObject);
                Dots[(int)CHDotIndex.BottomLeft] = btm_dt_l;
            }

            if(middleL != middleR)
            {
                DestroyObject(middleR.gameObject);
                Lines[(int)CHEdge.Left] = middleL;
            }

            // Make a tile reference between this and the link tile
            Left = tile;
            tile.Right = this;
        }

        /// <summary>
        /// Same as LinkLeftTile, but for the tile above: its bottom dots and bottom line replace
        /// this tile's top dots and top line.
        /// </summary>
        public void LinkTopTile(CHTile tile)
        {
            if(tile == null)
            {
                Debug.Log("Error: Can not link null tile.");
                return;
            }

            // Fetch relevant dots and line references
            var left_dt_t = tile.Dots[(int)CHDotIndex.BottomLeft];
            var right_dt_t = tile.Dots[(int)CHDotIndex.BottomRight];
            var middleT = tile.Lines[(int)CHEdge.Bottom];

            var left_dt_c = Dots[(int)CHDotIndex.TopLeft];
            var right_dt_c = Dots[(int)CHDotIndex.TopRight];
            var middleC = Lines[(int)CHEdge.Top];   

            // Replace the current tile (bottom tile) references and destroy old connections
            if(left_dt_t != left_dt_c)
            {
                DestroyObject(left_dt_c.gameObject);
                Dots[(int)CHDotIndex.TopLeft] = left_dt_t;
            }

            if(right_dt_t != right_dt_c)
            {
                DestroyObject(right_dt_c.gameObject);
                Dots[(int)CHDotIndex.TopRight] = right_dt_t;
            }

            if(middleT != middleC)
            {
                DestroyObject(middleC.gameObject);
                Lines[(int)CHEdge.Top] = middleT;
            }

            // Make a tile reference between this and the link tile
            Top = tile;
            tile.Bottom = this;
        }

        /// <summary>
        /// Marks an edge as selected in the given colour without touch input or state evaluation,
        /// and makes it the last committed line. The previous line only loses its highlight and
        /// keeps its current colour.
        /// </summary>
        public void MakeSelection(CHEdge edge, Color color)
        {
            if(!edge.IsValid())
            {
                return;
            }

            var line = Lines[(int)edge];
            line.SetSelection(true);
            line.Color = color;

            if(currentSelection.first)
            {
                currentSelection.first.HighlightEnabled = false;
            }

            currentSelection.first = line;
            currentSelection.second = color;
        }

        /// <summary>
        /// Used for readable logs. A state other than the three listed leaves just the prefix.
        /// </summary>
        public override string ToString()
        {
            var descriptor = "Tile_";

            switch(state)
            {
                case CHTileState.Open:
                    descriptor += "open";
                    break;

                case CHTileState.Closed:
                    descriptor += "closed";
                    break;

                case CHTileState.CanClose:
                    descriptor += "canclose";
                    break;
            }

            return descriptor;
        }

        /// <summary>
        /// Values of interactionState: disabled or enabled record a saved state that awaits a
        /// revert, and readonly means nothing is saved.
        /// </summary>
        private const byte INTERACTION_ENABLED = 1;
        private const byte INTERACTION_DISABLED = 0;
        private const byte INTERACTION_READONLY = 2;

        /// <summary>
        /// Saves the current flag as the state to return to, then applies the new one. Example:
        /// starting from enabled, UpdateUserInteractionState(false) disables input and
        /// ReverteUserInteractionState enables it again. A second call before reverting overwrites
        /// the saved state with the temporary value.
        /// </summary>
        public static void UpdateUserInteractionState (bool enabled)
        {
            interactionState = UserInteractionEnabled ? INTERACTION_ENABLED : INTERACTION_DISABLED;
            userInteractionEnabled = enabled;
        }

        /// <summary>
        /// Restores the saved flag once and marks the saved state as used. With nothing saved it
        /// does nothing.
        /// </summary>
        public static void ReverteUserInteractionState ()
        {
            if(interactionState == INTERACTION_READONLY)
            {
                return;
            }

            userInteractionEnabled = interactionState == INTERACTION_ENABLED;
            interactionState = INTERACTION_READONLY;
        }
    }
} // namespace CHModel
