/*
 * Draws a horizontal strip of tabs, one per Code object, on a single Drawable and turns mouse
 * input on it into tab events. CreateTab, RemoveTab, FocusTab and ReorderTab change the ordered
 * _tabs list and _selectedIndex, then call TabsChanged, which recomputes each tab's layout
 * relative to its own left edge (RelRects) and invalidates the bar. The paint handler places the
 * tabs along the bar using the scroll offset, padding, scroll and drag state, and stores bar-space
 * rectangles (AbsRects) that the mouse handlers use for hit testing. Mouse handlers raise close,
 * options, context-menu and change events rather than changing the selection themselves; a
 * finished drag calls ReorderTab. Icons and colours are loaded by UpdateStyle, and drawing uses
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.UI.Controls;

using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Panels.Codes.Controls
{
    [Style("rhino.runtime.code.editor.panels.codes.controls.tabbar")]
    class CodeTabs : BasePanel
    {
        #region fields

        /// <summary>
        /// Horizontal scroll offset added to the first tab's left edge; negative values push the
        /// leading tabs off the left side. DrawTabBar clamps it against the total tab width on
        /// every paint.
        /// </summary>
        private float _drawOffsetX;
        /// <summary>
        /// Half-transparent highlight built in UpdateStyle; fills the selected tab and an overflow
        /// marker box that hides the selected tab.
        /// </summary>
        private Color _selectedTabBackground;
        /// <summary>
        /// Fill for the overflow marker boxes at either end of the bar; darker under the dark
        /// theme.
        /// </summary>
        private Color _collapseBoxBackground;
        /// <summary>
        /// Context button images for normal and hovered state, drawn only on the selected tab.
        /// </summary>
        private Icon _contextIconDefault;
        private Icon _contextIconHover;
        /// <summary>
        /// Options button images for normal and hovered state, drawn only on the selected tab.
        /// </summary>
        private Icon _optionsIconDefault;
        private Icon _optionsIconHover;

        /// <summary>
        /// Language icons that DrawTab picks from the tab's language family.
        /// </summary>
        private Icon _pythonIcon;
        private Icon _csharpIcon;
        private Icon _vbIcon;
        #endregion

        #region events
        /// <summary>
        /// Occurs when a <see cref="Code"/> is added to this panel.
        /// </summary>
        public event EventHandler<Rhino.Runtime.Code.Code.CodeIdEventArgs> TabOpen;
        /// <summary>
        /// Occurs when a <see cref="Code"/> becomes the active tab.
        /// </summary>
        public event EventHandler<Rhino.Runtime.Code.Code.CodeIdEventArgs> TabChange;

        /// <summary>
        /// Raised on a middle click anywhere on a closable tab, or on a primary click on its close
        /// button, when CanCloseTabs is set; the tab stays in the list until RemoveTab is called.
        /// </summary>
        public event EventHandler<Rhino.Runtime.Code.Code.CodeIdEventArgs> TabClose;

        /// <summary>
        /// Raised by ReorderTab after the list has been changed, with the old and new index.
        /// </summary>
        public event EventHandler<CodesPanel.CodeReorderedEventArgs> TabReorder;

        /// <summary>
        /// Raised by a click on the options button of the selected tab.
        /// </summary>
        public event EventHandler<Rhino.Runtime.Code.Code.CodeIdEventArgs> TabOptions;

        /// <summary>
        /// Raised through OnTabContextMenuClick by a click on the context button of the selected
        /// tab.
        /// </summary>
        public event EventHandler<Rhino.Runtime.Code.Code.CodeIdEventArgs> TabContextMenu;
        #endregion

        /// <summary>
        /// Whether the panel lets the user switch tabs
        /// </summary>
        [Browsable(false)]
        public bool CanSwitchTabs { get; set; } = true;
        /// <summary>
        /// Whether the panel lets the user close tabs
        /// </summary>
        [Browsable(false)]
        public bool CanCloseTabs { get; set; } = true;

        /// <summary>
        /// Whether the panel allows opening tab options
        /// </summary>
        [Browsable(false)]
        public bool CanOpenTabOptions { get; set; } = true;

        /// <summary>
        /// Whether the panel allows opening tab context menu
        /// </summary>
        [Browsable(false)]
        public bool CanOpenTabMenu { get; set; } = true;

        /// <summary>
        /// Width of the top and bottom border lines; each tab rectangle is inset by this amount at
        /// top and bottom.
        /// </summary>
        private readonly uint _borderThickness = 1;
        /// <summary>
        /// Space between the tab's edges and its first and last controls.
        /// </summary>
        private readonly Padding _tabPadding = new Padding(12, 0, 12, 0);
        /// <summary>
        /// Space before and after the title text.
        /// </summary>
        private readonly Padding _textPadding = new Padding(8, 0, 16, 0);

        /// <summary>
        /// Gap between the context button and the language icon.
        /// </summary>
        private readonly int _iconSpacing = 20;
        /// <summary>
        /// Gap between the options button and the close button.
        /// </summary>
        private readonly int _ctrlSpacing = 8;

        /// <summary>
        /// The one surface that all painting and mouse input of this panel go through.
        /// </summary>
        private readonly Drawable _tabBar = new Drawable();

        /// <summary>
        /// -1 means no tab is selected; otherwise an index into _tabs.
        /// </summary>
        private int _selectedIndex = -1;

        private readonly string _contextIconName = "ScriptContextButton.png";
        private readonly string _optionsIconName = "ScriptOptionsButton.png";

        private readonly string _pythonIconName = "ScriptPython.png";
        private readonly string _csharpIconName = "ScriptCSharp.png";
        private readonly string _vbIconName = "ScriptVB.png";

        /// <summary>
        /// All four tab parts are 20x20; CalcTabRects centres each vertically in the bar height.
        /// </summary>
        private readonly Size _tabIconSize = new Size(20, 20);
        private readonly Size _tabCtxSize = new Size(20, 20);
        private readonly Size _tabOptsSize = new Size(20, 20);
        private readonly Size _tabCloseSize = new Size(20, 20);

        /// <summary>
        /// Hit areas of the small buttons are their rectangles inflated by this size on each side,
        /// so a 20x20 button accepts clicks in 26x26.
        /// </summary>
        private readonly Size _hitSize = new Size(3, 3);
        /// <summary>
        /// Horizontal pixels the mouse must move after a press before a tab starts to drag.
        /// </summary>
        private readonly int _dragStickiness = 20;
        private readonly float _separatorThickness = 1;

        /// <summary>
        /// Top and bottom inset of separators, except next to the selected tab, where they run the
        /// full height.
        /// </summary>
        private readonly Padding _separatorPadding = new Padding(0, 6, 0, 6);

        public CodeTabs(RCECommands cmds) : base(cmds)
        {
        }

        /// <summary>
        /// The bar is the tab height plus one border line above and below: 1 * 2 + 28 = 30 px.
        /// </summary>
        protected override void InitPanel(RCECommands cmds)
        {

            Height = ((int)_borderThickness) * 2 + 28;
            _tabBar.Paint += OnTabBarPaint;

            _tabBar.MouseMove += OnMouseMove;
            _tabBar.MouseLeave += OnMouseLeave;
            _tabBar.MouseDown += OnMouseDown;
            _tabBar.MouseUp += OnMouseUp;
            _tabBar.MouseWheel += OnMouseWheel;
            Content = _tabBar;
        }

        #region prop
        /// <summary>
        /// Gets or sets the index of the code tab to display.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // Accepts -1 or an existing index: with three tabs, 3 throws; with no tabs, every
                // value but -1 throws.
                if (value >= _tabs.Count || (_tabs.Count == 0 && value != -1))
                    throw new ArgumentOutOfRangeException(nameof(SelectedIndex));
                
                _selectedIndex = value;
                TabsChanged();
            }
        }

        /// <summary>
        /// Used both to measure titles in CalcTabRects and to draw them, so measured and drawn
        /// widths match.
        /// </summary>
        private Font TitleFont { get; set; } = SystemFonts.Default();

        /// <summary>
        /// Width of each stripe in an overflow marker; at most 10 stripes are drawn per side.
        /// </summary>
        private readonly int _collapseMarkerSpacing = 6;
        /// <summary>
        /// List order is display order, left to right.
        /// </summary>
        private readonly List<CodeTab> _tabs = new List<CodeTab>();
        /// <summary>
        /// Overflow marker areas, rebuilt on every paint and read by OnMouseDown to ignore clicks
        /// on them.
        /// </summary>
        private RectangleF _leftScrollRect = RectangleF.Empty;
        private RectangleF _rightScrollRect = RectangleF.Empty;
        /// <summary>
        /// NaN while no tab is detached; during a drag it holds the width of the gap the dragged
        /// tab leaves, which pushes tabs to the right of the mouse aside.
        /// </summary>
        private float _detachTabWidth = float.NaN;
        /// <summary>
        /// Index of the first tab pushed right by the drag gap, recomputed on each paint; OnMouseUp
        /// turns it into the drop index.
        /// </summary>
        private int _shiftStartIndex = -1;
        public Color BorderColor { get; set; }
        #endregion

        #region management
        /// <summary>
        /// Create a tab for the specified <see cref="Code"/>.
        /// </summary>
        public void CreateTab(Code code)
        {
            // The new tab goes right after the selected one, or at the end when the last tab or
            // none is selected. Example: [A,B,C] with 0 selected becomes [A,N,B,C] with 1
            // selected.
            CodeTab tab = new CodeTab(code);

            if (_selectedIndex == _tabs.Count - 1 || _selectedIndex == -1)
            {
                _tabs.Add(tab);
            }
            else if (_selectedIndex >= 0)
            {
                _tabs.Insert(_selectedIndex + 1, tab);
            }

            // Title and text changes of the code trigger relayout or repaint; RemoveTab detaches
            // these handlers again.
            tab.Code.TitleSet += OnCodeTitleChanged;
            tab.Code.Text.TextChanged += OnCodeTextChanged;

            // The new tab becomes selected.
            _selectedIndex = _tabs.IndexOf(tab);
            TabsChanged();
        }

        /// <summary>
        /// Returns the Code of the tab with this id, or null when no tab has it.
        /// </summary>
        public Code FindTab(Guid id) => _tabs.FirstOrDefault(t => t.Id == id)?.Code;

        /// <summary>
        /// Remove the specified tab.
        /// </summary>
        public void RemoveTab(Guid id)
        {
            // An unknown id does nothing.
            CodeTab tab = _tabs.FirstOrDefault(t => t.Id == id);
            if (tab != null)
            {
                int tabIndex = _tabs.IndexOf(tab);
                if (tabIndex > -1)
                {
                    _tabs.Remove(tab);
                    tab.Code.TitleSet -= OnCodeTitleChanged;
                    tab.Code.Text.TextChanged -= OnCodeTextChanged;

                    // When the removed tab was at or before the selection, the index is clamped to
                    // the new last index. Example: [A,B,C] with 2 selected, remove C: min(2, 1) =
                    // 1. Removing the only tab gives min(0, -1) = -1. A removal after the
                    // selection keeps the index.
                    if (_selectedIndex >= tabIndex)
                    {
                        _selectedIndex = Math.Min(_selectedIndex, _tabs.Count - 1);
                        TabsChanged();
                    }
                    else
                    {
                        TabsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Focus the specified tab.
        /// </summary>
        public void FocusTab(Guid id)
        {
            CodeTab tab = _tabs.FirstOrDefault(t => t.Id == id);
            if (tab != null)
            {
                // Sums the layout widths of the tabs before the target to find its left edge
                // relative to the first tab.
                int tabIndex = 0;
                float xOffset = 0;

                foreach (CodeTab t in _tabs)
                {
                    if (t == tab)
                        break;

                    tabIndex++;
                    xOffset += t.RelRects.TabRect.Width;
                }

                // Adds one separator width between each pair of preceding tabs.
                xOffset += (_separatorThickness * (tabIndex - 1));

                int barWidth = _tabBar.Width;

                float targetWidth = tab.RelRects.TabRect.Width;
                float targetL = _drawOffsetX + xOffset;
                float targetR = targetL + targetWidth;

                // A target running past the right edge is scrolled so its right edge meets the
                // bar's right edge; one left of 0 is scrolled so its left edge sits at 0. Example:
                // three 150 px tabs before it, bar 400, offset 0: xOffset = 450 + 2 = 452, so the
                // offset becomes -452 - 150 + 400 = -202 and the tab spans 250 to 400.
                if (targetL > barWidth || (targetL < barWidth && targetR > barWidth))
                    _drawOffsetX = -xOffset - targetWidth + barWidth;
                else if (targetL < 0)
                    _drawOffsetX = -xOffset;

                // Selects the target; DrawTabBar then clamps the offset on the next paint.
                _selectedIndex = _tabs.IndexOf(tab);
                TabsChanged();
            }
        }

        /// <summary>
        /// Reorder a tab.
        /// </summary>
        public void ReorderTab(Guid id, int beforeIdx, int afterIdx)
        {
            // Acts only when the tab's current index equals beforeIdx; otherwise the call is
            // ignored.
            int tabIndex = _tabs.FindIndex(t => t.Id == id);
            if (tabIndex == beforeIdx)
            {
                CodeTab tab = _tabs[beforeIdx];
                _tabs.RemoveAt(beforeIdx);

                // afterIdx is an index into the list after removal, so List.Insert throws if it
                // exceeds the remaining count. Example: moving A from 0 to 2 in [A,B,C,D] gives
                // [B,C,A,D].
                _tabs.Insert(afterIdx, tab);

                // The moved tab stays selected at its new position.
                _selectedIndex = afterIdx;
                TabsChanged();

                TabReorder?.Invoke(this, new CodesPanel.CodeReorderedEventArgs(id, beforeIdx, afterIdx));
            }
        }

        public void Refresh() => TabsChanged();
        #endregion

        /// <summary>
        /// Repaint only, for changes that leave each tab's width as it is, such as hover or the
        /// unsaved marker.
        /// </summary>
        private void TabBarChanged()
        {
            _tabBar.Invalidate();
        }
        /// <summary>
        /// Layout and repaint, needed whenever a title, the font or the set of tabs changes, since
        /// tab width depends on the measured title.
        /// </summary>
        private void TabsChanged()
        {
            foreach (CodeTab tab in _tabs)
            {
                tab.RelRects = CalcTabRects(tab);
            }
            TabBarChanged();

        }

        /// <summary>
        /// Lays out one tab left to right as context button, language icon, title, options button
        /// and close button, in coordinates relative to the tab's left edge. iconPoint bounds the
        /// context button (CtxRect) and itemPoint the language icon (IconRect).
        /// </summary>
        private CodeTab.TabRects CalcTabRects(CodeTab tab)
        {

            // Added to each end corner, so every end corner lies one pixel short of point plus
            // size.
            SizeF maxSize = new SizeF(-1, -1);
            int availableHeight = _tabBar.Height;

            PointF iconPoint = PointF.Empty, iconPointHit = PointF.Empty;
            if (_tabIconSize != Size.Empty)
            {
                // Example with a 30 px bar: the context button starts at (12, 5) and its end
                // corner is (31, 24).
                iconPoint = new PointF(_tabPadding.Left, (availableHeight - _tabCtxSize.Height) / 2);
                iconPointHit = iconPoint + (SizeF)_tabCtxSize + maxSize;
            }

            PointF itemPoint = iconPoint, itemPointHit = iconPointHit;
            if (_tabIconSize != Size.Empty)
            {
                // The language icon starts 20 + 1 px after the context button's end corner, at x =
                // 52 in the example.
                itemPoint = new PointF(iconPointHit.X + _iconSpacing + 1, (availableHeight - _tabIconSize.Height) / 2);
                itemPointHit = itemPoint + (SizeF)_tabIconSize + maxSize;
            }

            PointF titlePoint = itemPointHit, titlePointHit = itemPointHit;
            // An empty title takes no width, and the options button then follows the icon
            // directly.
            SizeF titleSize = string.IsNullOrEmpty(tab.Title) ? Size.Empty : Size.Ceiling(TitleFont.MeasureString(tab.Title));
            if (titleSize != Size.Empty)
            {
                // Example: the title starts at 71 + 8 + 1 = 80.
                titlePoint = new PointF(itemPointHit.X + _textPadding.Left + 1, (availableHeight - titleSize.Height) / 2);
                titlePointHit = titlePoint + (SizeF)titleSize + maxSize;
            }

            PointF optionsPoint = new PointF(titlePointHit.X + _textPadding.Right + 1, (availableHeight - _tabOptsSize.Height) / 2);
            PointF optionsPointHit = optionsPoint + (SizeF)_tabOptsSize + maxSize;

            PointF closePoint = new PointF(optionsPointHit.X + _ctrlSpacing + 1, (availableHeight - _tabCloseSize.Height) / 2);
            PointF closePointHit = closePoint + (SizeF)_tabCloseSize + maxSize;

            // A tab that can't be closed moves its options button right into the close button's
            // place, and its close rectangle is empty. The tab width stays the same.
            if (!tab.Closable)
            {
                float offset = _ctrlSpacing + _tabCloseSize.Width;

                optionsPoint.Offset(offset, 0);
                optionsPointHit.Offset(offset, 0);

                closePointHit = closePoint = PointF.Empty;
            }

            // The total width doesn't depend on Closable. Example: with a title w px wide, the
            // width is 12+20+20+20+8+w+16+20+8+20+12 = 156 + w.
            float tabWidth = _tabPadding.Left
                + _tabCtxSize.Width + _iconSpacing
                + _tabIconSize.Width
                + _textPadding.Left + titleSize.Width + _textPadding.Right
                + _tabOptsSize.Width + _ctrlSpacing
                + _tabCloseSize.Width + _tabPadding.Right;

            // The tab rectangle starts at x = 0; DrawTabBar moves it into place along the bar.
            var r1 = new RectangleF(0, _borderThickness, tabWidth, availableHeight - (_borderThickness * 2));

            var rects = new CodeTab.TabRects()
            {
                TabRect = r1,
                TitleRect = new RectangleF(titlePoint, titlePointHit),
                IconRect = new RectangleF(itemPoint, itemPointHit),
                CtxRect = new RectangleF(iconPoint, iconPointHit),
                OptsRect = new RectangleF(optionsPoint, optionsPointHit),
                CloseRect = new RectangleF(closePoint, closePointHit)
            };
            return rects;
        }

        private void OnTabBarPaint(object sender, PaintEventArgs e)
        {
            DrawTabBar(e.Graphics, e.ClipRectangle);
        }
        /// <summary>
        /// Pending horizontal scroll, set by the wheel, by right-button dragging or by auto-scroll
        /// during a tab drag, and used up in DrawTabBar. Positive values move tabs right to reveal
        /// the left side; negative values move them left.
        /// </summary>
        float _scrollDeltaX = 0f;
        private void DrawTabBar(Graphics g, RectangleF rect)
        {
            g.Clear(BackgroundColor);

            // Total content width: every tab plus one separator between each pair.
            float totW = _tabs.Sum(t => t.RelRects.TabRect.Width);
            totW += _separatorThickness * (_tabs.Count - 1);

            float pad = 0f;
            // When the tabs are narrower than the bar, the spare width is split so each tab grows
            // by pad on both sides. Example: bar 600, two 200 px tabs plus a separator = 401, so
            // pad = 199 / 2 / 2 = 49.75 and each tab is drawn 299.5 px wide.
            if (totW > 0 && totW < rect.Width)
                pad = (rect.Width - totW) / _tabs.Count / 2f;

            float doubleDeltaX = pad * 2f;

            // Right end of the content at the current offset, worked out before clamping.
            float maxL = _drawOffsetX + totW;

            // Content that fits is never scrolled. Content scrolled so far left that a gap opens
            // on the right is moved back until it meets the right edge.
            if (totW < rect.Width)
                _drawOffsetX = 0f;
            else if (_drawOffsetX < 0 && maxL < rect.Width)
                _drawOffsetX += rect.Width - maxL;

            // Positive scroll applies only while content is hidden on the left and stops at 0;
            // negative scroll applies only while content overflows on the right and stops at that
            // overflow. A delta that can't apply stays pending.
            if (_scrollDeltaX > 0f && _drawOffsetX < 0)
            {
                _drawOffsetX = Math.Min(_drawOffsetX + _scrollDeltaX, 0f);
                _scrollDeltaX = 0f;
            }
            else if (_scrollDeltaX < 0 && maxL > _tabBar.Width)
            {
                _drawOffsetX -= Math.Min(Math.Abs(_scrollDeltaX), maxL - _tabBar.Width);
                _scrollDeltaX = 0f;
            }

            CodeTab tabToPaint = null;
            uint idx = 0;

            // Tabs skipped before the first drawn tab count as hidden left; after it is switched
            // to HiddenRight, later skipped tabs count as hidden right.
            CodeTab.TabState overflowState = CodeTab.TabState.HiddenLeft;
            float offsetX = _drawOffsetX;

            // Reset on each paint, so it only reflects the gap position of the latest frame.
            _shiftStartIndex = -1;

            foreach (CodeTab tab in _tabs)
            {
                if (_selectedIndex == idx)
                    tabToPaint = tab;

                // Only the selected tab can be dragged, and only once OnMouseMove has set the
                // anchor and the mouse is over the bar.
                bool isDragged = _mousePos.HasValue && !float.IsNaN(_dragAnchor) && idx == _selectedIndex;

                RectangleF rTab = tab.RelRects.TabRect;
                // While a gap is open, every tab is tested for visibility as if shifted by the gap
                // width.
                RectangleF rTabRel = RectangleF.Offset(rTab, offsetX + (!float.IsNaN(_detachTabWidth) ? _detachTabWidth : 0), 0);

                // The dragged tab is always drawn, even if it has been moved out of the visible
                // area.
                if ((isDragged && idx == _selectedIndex) || rTabRel.Intersects(rect))
                {
                    float fixedWidth = tab.RelRects.TabRect.Width + doubleDeltaX;
                    // Half and a quarter of the drawn width: the distances from a bar edge at
                    // which auto-scroll starts and then speeds up.
                    float fpad = fixedWidth / 2;
                    float fpad2 = fixedWidth / 4;
                    tab.State = CodeTab.TabState.Visible;

                    float dragPoint = offsetX;
                    if (isDragged)
                    {
                        tab.State = CodeTab.TabState.Dragged;

                        // The dragged tab follows the mouse, minus the anchor, so the grip point
                        // stays under the cursor.
                        dragPoint = _mousePos.Value.X - _dragAnchor;


                        // Space left between the dragged tab's right edge and the bar's right
                        // edge.
                        float maxDragWidth = rect.Width - (dragPoint + tab.RelRects.TabRect.Width + doubleDeltaX);
                        // Auto-scroll applies only while the drag moves toward that edge, by 10 px
                        // per paint or 20 px within a quarter width. The Invalidate from
                        // TabBarChanged schedules the next paint, so scrolling goes on while the
                        // tab stays near the edge.
                        if (maxDragWidth < fpad && _dragDeltaX > 0f)
                        {
                            _scrollDeltaX = maxDragWidth < fpad2 ? -20 : -10;
                            TabBarChanged();
                        }
                        else if (dragPoint < fpad && _dragDeltaX < 0f)
                        {
                            _scrollDeltaX = dragPoint < fpad2 ? 20 : 10;
                            TabBarChanged();
                        }

                        float draggedCenter = dragPoint + (fixedWidth / 2);
                        // Once the dragged tab's centre leaves its own slot, it is detached: its
                        // slot collapses and the gap opens where the mouse is.
                        if (draggedCenter < offsetX || draggedCenter > offsetX + fixedWidth)
                        {
                            _detachTabWidth = fixedWidth;
                        }
                    }
                    else if (!float.IsNaN(_detachTabWidth) && idx != _selectedIndex && _mousePos.HasValue)
                    {
                        // Other tabs whose right edge lies right of the mouse are pushed right by
                        // the gap width. The first of them marks where the dragged tab will be
                        // dropped.
                        float tabRight = offsetX + tab.RelRects.TabRect.Width;
                        if (tabRight > _mousePos.Value.X)
                        {
                            dragPoint += _detachTabWidth;
                            if (_shiftStartIndex < 0)
                                _shiftStartIndex = (int)idx;
                        }

                    }

                    // Bar-space rectangles used for drawing and hit testing. The icon and title
                    // move by pad to stay centred in the widened tab; the options and close
                    // buttons move by 2 * pad to stay at the right; the context button stays at
                    // the left.
                    tab.AbsRects = new CodeTab.TabRects()
                    {
                        TabRect = new RectangleF(dragPoint + rTab.X, rTab.Y, fixedWidth, rTab.Height),
                        CtxRect = RectangleF.Offset(tab.RelRects.CtxRect, dragPoint, 0),
                        IconRect = RectangleF.Offset(tab.RelRects.IconRect, dragPoint + pad, 0),
                        TitleRect = RectangleF.Offset(tab.RelRects.TitleRect, dragPoint + pad, 0),
                        OptsRect = RectangleF.Offset(tab.RelRects.OptsRect, dragPoint + doubleDeltaX, 0),
                        CloseRect = RectangleF.Offset(tab.RelRects.CloseRect, dragPoint + doubleDeltaX, 0)
                    };
                    // Marks that the first visible tab has been reached.
                    overflowState = CodeTab.TabState.HiddenRight;

                    if (_selectedIndex != idx)
                    {
                        // Hovered tabs other than the selected one show only their close button,
                        // and only when the bar isn't being scrolled by right-button drag.
                        bool hasControls = _mousePos.HasValue && tab.AbsRects.TabRect.Contains(_mousePos.Value);
                        bool drawControls = !_captureScroll && hasControls;
                        DrawTab(g, tab, hasCtrls: drawControls);
                        if (drawControls)
                        {
                            ToolTip = tab.ToolTip;
                            DrawTabControls(g, tab);
                        }
                    }

                    // we draw the separator if the prev/next tab are visible
                    if (idx != _selectedIndex)
                    {
                        // The flag draws the separator full height on the side next to the
                        // selected tab.
                        DrawTabSeparator(g, tab.AbsRects.TabRect.TopLeft.X - _separatorThickness, idx == _selectedIndex + 1);
                        DrawTabSeparator(g, tab.AbsRects.TabRect.TopRight.X, idx == _selectedIndex - 1);
                    }
                }
                else
                {
                    // Hidden tabs have no bar-space rectangles, so FindTabUnderMouse never returns
                    // them.
                    tab.AbsRects = null;
                    tab.State = overflowState;
                }

                // Moves to the next slot: drawn width plus separator. A detached dragged tab adds
                // nothing, so the tabs after it close up.
                float withSpacing = tab.RelRects.TabRect.Width + pad * 2 + _separatorThickness;
                if (idx == _selectedIndex && isDragged && !float.IsNaN(_detachTabWidth))
                    withSpacing = 0;


                offsetX += withSpacing;
                idx++;
            }

            if (tabToPaint != null)
            {
                // Only a tab with bar-space rectangles can be drawn; a selected tab that is
                // scrolled out of view is not drawn.
                if (tabToPaint.State == CodeTab.TabState.Visible || tabToPaint.State == CodeTab.TabState.Dragged)
                {
                    bool isDragged = tabToPaint.State == CodeTab.TabState.Dragged;
                    bool hasControls = _mousePos.HasValue && tabToPaint.AbsRects.TabRect.Contains(_mousePos.Value);
                    bool drawControls = !_captureScroll && hasControls;
                    // A tab being dragged never shows its controls.
                    drawControls = !isDragged && drawControls;
                    // draws the active tab last
                    DrawTab(g, tabToPaint, true, tabToPaint.State == CodeTab.TabState.Dragged, drawControls);
                    if (drawControls)
                    {
                        ToolTip = tabToPaint.ToolTip;
                        DrawTabControls(g, tabToPaint, true);
                    }
                }
            }

            // Each side shows one stripe per tab hidden on that side, plus one while content
            // extends past that edge. Example: 3 tabs hidden left and a negative offset give 4
            // stripes, a 24 px box.
            bool hasHiddenTabs = _drawOffsetX < 0;
            int hiddenLeft = _tabs.Where(t => t.State == CodeTab.TabState.HiddenLeft).Count();
            if (hasHiddenTabs) hiddenLeft++;

            bool hasOverflow = maxL > _tabBar.Width;
            int hiddenRight = _tabs.Where(t => t.State == CodeTab.TabState.HiddenRight).Count();
            if (hasOverflow) hiddenRight++;


            // Cleared every paint, so a marker that is no longer drawn also stops blocking clicks.
            _leftScrollRect = _rightScrollRect = RectangleF.Empty;
            // draw left scroll helper
            if (hasHiddenTabs)
            {
                hiddenLeft = hiddenLeft >= 10 ? 10 : hiddenLeft;

                // This rect is also read by OnMouseDown to ignore clicks on the marker. When there
                // is no left overflow it is empty (set above), so no clicks are blocked.
                _leftScrollRect = new RectangleF(new PointF(0, 0), new PointF(hiddenLeft * _collapseMarkerSpacing, rect.Height));
                g.FillRectangle(_collapseBoxBackground, _leftScrollRect);

                // fills the scroll bar with the highlight if active tab is not visible but out
                if (tabToPaint != null && (tabToPaint.State == CodeTab.TabState.HiddenLeft ||
                    (tabToPaint.AbsRects?.TabRect.TopLeft.X < 0)))
                {
                    g.FillRectangle(_selectedTabBackground, _leftScrollRect);
                }

                // Stripes at 6 px steps from the left edge inward.
                for (int i = 1; i <= hiddenLeft; i++)
                {
                    int x = _collapseMarkerSpacing * i;
                    g.DrawLine(BorderColor, x, 0, x, rect.Height);
                }
            }

            // draw right scroll helper
            if (hasOverflow)
            {
                hiddenRight = hiddenRight >= 10 ? 10 : hiddenRight;

                // Right-side box, mirrored from the bar's right edge.
                _rightScrollRect = new RectangleF(new PointF(rect.Width - hiddenRight * _collapseMarkerSpacing, 0f),
                    new PointF(rect.Width, rect.Height));
                g.FillRectangle(_collapseBoxBackground, _rightScrollRect);

                // fills the scroll bar with the highlight if active tab is not visible but out
                if (tabToPaint != null && (tabToPaint.State == CodeTab.TabState.HiddenRight ||
                    (tabToPaint.AbsRects?.TabRect.TopRight.X > _tabBar.Width)))
                {
                    g.FillRectangle(_selectedTabBackground, _rightScrollRect);
                }

                for (int i = 1; i <= hiddenRight; i++)
                {
                    float x = rect.Width - _collapseMarkerSpacing * i;
                    g.DrawLine(BorderColor, x, 0, x, rect.Height);
                }
            }


            using Pen borderPen = new Pen(BorderColor, _borderThickness);

            // The top border line is drawn only when tabs exist; the bottom line always is, moved
            // up by its thickness so it stays inside the bar.
            if (_tabs.Any())
                g.DrawLine(borderPen, new PointF(0, 0), new PointF(rect.Width, 0));

            g.DrawLine(borderPen, new PointF(0, rect.Height - _borderThickness), new PointF(rect.Width, rect.Height - _borderThickness));
        }

        private static Color DraggedTabBackground { get => SystemColors.Highlight; }
        /// <summary>
        /// Draws one tab's background, language icon, title and unsaved marker; its buttons are
        /// drawn separately by DrawTabControls.
        /// </summary>
        private void DrawTab(Graphics g, CodeTab tab, bool selected = false, bool dragged = false, bool hasCtrls = false)
        {
            RectangleF rect = tab.AbsRects.TabRect;

            // The background is filled only for the selected tab and only when more than one tab
            // exists; a dragged tab uses the system highlight colour instead.
            if (_tabs.Count > 1 & selected)
                g.FillRectangle(dragged ? DraggedTabBackground : _selectedTabBackground, rect);

            // sets stuff like tab icon
            rect = tab.AbsRects.IconRect;

            Icon iconImage = null;
            // Only the families python, csharp and visualbasic have icons; any other family draws
            // no icon.
            switch (tab.LanguageFamily)
            {
                case "python":
                    iconImage = _pythonIcon;
                    break;
                case "csharp":
                    iconImage = _csharpIcon;
                    break;
                case "visualbasic":
                    iconImage = _vbIcon;
                    break;
                default:
                    iconImage = null;
                    break;
            }
            if (iconImage != null)
                g.DrawImage(iconImage, rect.X, rect.Y, rect.Width, rect.Height);

            // sets stuff like tab title
            if (!string.IsNullOrEmpty(tab.Title))
            {
                rect = tab.AbsRects.TitleRect;

                g.DrawText(TitleFont, SystemColors.ControlText, rect.X, rect.Y, tab.Title);
            }

            // sets stuff like tab unsaved marker
            if (tab.ShowMarker && !hasCtrls)
            {
                rect = tab.AbsRects.CloseRect;

                // Shrinks the close area to a small dot: 6 px in from the top left and 11 px
                // narrower and shorter.
                rect = new RectangleF(rect.X + 6, rect.Y + 6, rect.Width - 11, rect.Height - 11);
                g.FillEllipse(SystemColors.ControlText, rect);
            }
        }

        /// <summary>
        /// The context and options buttons are drawn only for the selected tab; the close X is
        /// drawn for any closable tab. Hovering within a button's inflated hit area switches it to
        /// its hover image, or turns the X red.
        /// </summary>
        private void DrawTabControls(Graphics g, CodeTab tab, bool selected = false)
        {
            // sets the context menu button
            RectangleF rect;
            RectangleF rectHit;
            if (selected)
            {
                rect = tab.AbsRects.CtxRect;
                rectHit = RectangleF.Inflate(rect, _hitSize);
                if (_mousePos.HasValue && rectHit.Contains(_mousePos.Value))
                {
                    // context
                    g.DrawImage(_contextIconHover, rect.X, rect.Y, rect.Width, rect.Height);
                }
                else
                {
                    // context
                    g.DrawImage(_contextIconDefault, rect.X, rect.Y, rect.Width, rect.Height);
                }

                // sets the tab options button
                rect = tab.AbsRects.OptsRect;
                rectHit = RectangleF.Inflate(rect, _hitSize);
                if (_mousePos.HasValue && rectHit.Contains(_mousePos.Value))
                {
                    g.DrawImage(_optionsIconHover, rect.X, rect.Y, rect.Width, rect.Height);
                }
                else
                {
                    g.DrawImage(_optionsIconDefault, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
            

            if (tab.Closable)
            {
                // sets the tab close button
                rect = tab.AbsRects.CloseRect;
                rectHit = RectangleF.Inflate(rect, _hitSize);
                // The X is drawn 4 px inside the close area and 9 px smaller, so it is lighter
                // than the full button box.
                rect = new RectangleF(rect.X + 4, rect.Y + 4, rect.Width - 9, rect.Height - 9);
                Color markerColor = SystemColors.ControlText;
                if (_mousePos.HasValue && rectHit.Contains(_mousePos.Value))
                {
                    markerColor = Colors.Red;
                }
                g.DrawLine(markerColor, rect.TopLeft, rect.BottomRight);
                g.DrawLine(markerColor, rect.TopRight, rect.BottomLeft);
            }
        }

        private void DrawTabSeparator(Graphics g, float offsetX,  bool selected = false, bool drag = false)
        {
            // Full height next to the selected tab, otherwise inset by the separator padding at
            // the top and bottom.
            int selTop = selected && !drag ? 0 : _separatorPadding.Top;
            int selBot = selected && !drag ? 0 : _separatorPadding.Bottom;
            g.DrawLine(drag ? Colors.Red : BorderColor, offsetX, selTop, offsetX, _tabBar.Height - selBot);
        }

        /// <summary>
        /// Collects fractional wheel movement until it reaches at least one pixel, so small
        /// trackpad deltas aren't lost to rounding.
        /// </summary>
        float _moveStep = 0f;
        /// <summary>
        /// One unit of wheel delta scrolls 16 px.
        /// </summary>
        private readonly float SpeedMultiplier = 16f;
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            float strength = 0f;

            // Horizontal wheel movement takes precedence; vertical movement is used only when
            // there is none.
            if (e.Delta.Width != 0 && !float.IsNaN(e.Delta.Width))
            {
                strength = e.Delta.Width * SpeedMultiplier;
            }
            else if (e.Delta.Height != 0 && !float.IsNaN(e.Delta.Height))
            {
                strength = e.Delta.Height * SpeedMultiplier;
            }

            _moveStep += strength;

            // Example: two deltas of 0.05 add up to 0.8 and then 1.6, which rounds to a 2 px
            // scroll, and the remainder is dropped.
            if (Math.Abs(_moveStep) >= 1.0f)
            {
                _scrollDeltaX = (int)Math.Round(_moveStep);
                _moveStep = 0.0f;

                TabsChanged();
            }
        }

        /// <summary>
        /// True while the alternate (right) button is held on the bar; the tabs then follow the
        /// mouse horizontally.
        /// </summary>
        private bool _captureScroll = false;
        /// <summary>
        /// Previous mouse X, used to turn each move into a delta.
        /// </summary>
        private float _lastMouseX = 0;
        /// <summary>
        /// True after a primary or middle press on a tab, until the button is released.
        /// </summary>
        private bool _captureDrag = false;
        /// <summary>
        /// NaN until a drag actually starts; then the distance from the dragged tab's left edge to
        /// the grab point.
        /// </summary>
        private float _dragAnchor = float.NaN;
        /// <summary>
        /// Net horizontal motion: before a drag, it decides when the stickiness threshold is
        /// passed; during a drag, its sign tells DrawTabBar which way to auto-scroll. NaN means no
        /// motion yet.
        /// </summary>
        private float _dragDeltaX = float.NaN;

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            _mousePos = e.Location;

            float deltaX = e.Location.X - _lastMouseX;
            _lastMouseX = e.Location.X;

            if (_captureScroll)
            {
                // Each mouse move scrolls by exactly the mouse's horizontal move.
                _scrollDeltaX = deltaX;
                TabsChanged();
            }
            else if (_captureDrag)
            {
                if (float.IsNaN(_dragDeltaX)) 
                    _dragDeltaX = deltaX;
                else
                    _dragDeltaX += deltaX;

                var tab = FindTabUnderMouse(e.Location);
                // A drag starts only after more than 20 px of net motion with the mouse over a
                // visible tab. The motion counter then restarts for direction tracking.
                if (tab != null && Math.Abs(_dragDeltaX) > _dragStickiness && float.IsNaN(_dragAnchor))
                {
                    _dragAnchor = e.Location.X - tab.AbsRects.TabRect.X;
                    _dragDeltaX = float.NaN;
                }

                TabBarChanged();
            }
            else
            {
                TabBarChanged();
            }
        }

        /// <summary>
        /// Returns the first tab whose bar-space rectangle contains the point, or null; tabs hidden
        /// on the last paint are skipped.
        /// </summary>
        CodeTab FindTabUnderMouse(PointF mousePos)
        {
            foreach (CodeTab tab in _tabs)
            {
                if (tab.AbsRects != null)
                {
                    if (tab.AbsRects.TabRect.Contains(mousePos))
                    {
                        return tab;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Null while the mouse is outside the bar; this turns off hover effects and keeps a tab
        /// from being drawn as dragged.
        /// </summary>
        PointF? _mousePos = null;
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _mousePos = null;
            TabBarChanged();
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Presses are ignored while a right-button scroll is in progress.
            if (_captureScroll) return;

            PointF point = e.Location;
            MouseButtons buttons = e.Buttons;
            if (buttons.HasFlag(MouseButtons.Primary) || buttons.HasFlag(MouseButtons.Middle))
            {
                // we don't allow clicks on the scroll helper
                if (_leftScrollRect.Contains(point) || _rightScrollRect.Contains(point)) return;

                CodeTab tabUnderMouse = FindTabUnderMouse(e.Location);
                if (tabUnderMouse != null)
                {
                    // Close is checked first, so a middle click on a closable tab closes it and
                    // never selects it.
                    RectangleF hitRect = RectangleF.Inflate(tabUnderMouse.AbsRects.CloseRect, _hitSize);
                    if (CanCloseTabs && tabUnderMouse.Closable)
                    {
                        if (buttons.HasFlag(MouseButtons.Middle) || hitRect.Contains(point))
                        {
                            TabClose?.Invoke(this, new Code.CodeIdEventArgs(tabUnderMouse.Id));
                            return;
                        }
                    }

                    int codeIndex = _tabs.IndexOf(tabUnderMouse);
                    // The options and context buttons respond only on the selected tab, matching
                    // where DrawTabControls draws them.
                    if (codeIndex == _selectedIndex)
                    {
                        RectangleF optsHitRect = RectangleF.Inflate(tabUnderMouse.AbsRects.OptsRect, _hitSize);
                        RectangleF ctxHitRect = RectangleF.Inflate(tabUnderMouse.AbsRects.CtxRect, _hitSize);
                        if (CanOpenTabOptions && optsHitRect.Contains(point))
                        {
                            TabOptions?.Invoke(this, new Code.CodeIdEventArgs(tabUnderMouse.Id));
                            return;
                        }
                        else if (CanOpenTabMenu && ctxHitRect.Contains(point))
                        {
                            OnTabContextMenuClick();
                            return;
                        }
                    }

                    if (!CanSwitchTabs && codeIndex != _selectedIndex) return;
                    // The event is raised even for the tab that is already selected; the selection
                    // isn't changed here, and a later drag moves the tab at _selectedIndex.
                    TabChange?.Invoke(this, new Code.CodeIdEventArgs(_tabs[codeIndex].Id));


                    _captureDrag = true;
                }
            }
            else if (buttons == MouseButtons.Alternate)
            {
                // Only the alternate button on its own starts scroll capture; combined buttons do
                // nothing.
                _captureScroll = true;
            }
        }

        /// <summary>
        /// Releasing any button ends both capture modes and any drag.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            _captureScroll = false;
            _captureDrag = false;

            _dragAnchor = float.NaN;
            _dragDeltaX = float.NaN;

            if (!float.IsNaN(_detachTabWidth))
            {
                // Cleared before reordering so the repaint from ReorderTab lays tabs out normally.
                _detachTabWidth = float.NaN;

                int prevTabIndex = _selectedIndex;
                int tabThreshold;
                // With no tab pushed aside the tab is dropped last. Otherwise it goes at the first
                // pushed tab's index, minus one when moving right, since removing the tab first
                // shifts later indices down. Example: in [A,B,C,D], dragging A to just before D
                // gives shift start 3 and index 2, so [B,C,A,D]; dragging D to before B gives
                // index 1, so [A,D,B,C].
                if (_shiftStartIndex == -1)
                {
                    tabThreshold = _tabs.Count - 1;
                }
                else
                {
                    tabThreshold = _selectedIndex > _shiftStartIndex ? _shiftStartIndex : _shiftStartIndex - 1;
                }

                CodeTab tabToMove = _tabs[_selectedIndex];

                _shiftStartIndex = -1;
                ReorderTab(tabToMove.Id, prevTabIndex, tabThreshold);
            }
            else
            {
                TabBarChanged();
            }
        }

        private void OnTabContextMenuClick()
        {
            // Needs a selection; without one nothing is raised.
            if (_selectedIndex > -1)
            {
                TabContextMenu?.Invoke(this, new Rhino.Runtime.Code.Code.CodeIdEventArgs(_tabs[_selectedIndex].Id));
            }
        }

        private void OnCodeTitleChanged(object sender, Rhino.Runtime.Code.Code.CodePropertySetEventArgs<string> e)
        {
            // Runs on the UI thread through Application.Instance.Invoke and finds the tab by id
            // again, so a tab removed in the meantime is skipped.
            Application.Instance.Invoke(() =>
            {
                CodeTab tabToUpdate = _tabs.FirstOrDefault(t => t.Id == e.Code.Id);

                if (tabToUpdate != null)
                {
                    // A changed title changes the tab width, so a full relayout follows; otherwise
                    // a repaint is enough.
                    if (tabToUpdate.Title != null && tabToUpdate.Title != e.Previous)
                        TabsChanged();
                    else
                        TabBarChanged();
                }
            });
        }

        /// <summary>
        /// Text edits only need a repaint, so the unsaved dot follows the code's storage status.
        /// </summary>
        private void OnCodeTextChanged(object sender, Rhino.Runtime.Code.Code.CodeEventArgs e) => Application.Instance.Invoke(() =>
        {
            CodeTab tabToUpdate = _tabs.FirstOrDefault(t => t.Id == e.Code.Id);

            if (tabToUpdate != null)
                TabBarChanged();
        });

        /// <summary>
        /// Reloads all icons and colours from the active style and theme, then relayouts and
        /// repaints with them.
        /// </summary>
        public override void UpdateStyle(RCE rce)
        {
            RCEStyle style = rce.ActiveStyle;
            EditorTheme theme = style.ActiveTheme;

            _optionsIconDefault = style.GetIcon(_optionsIconName, RCEStyle.ImageType.Default);
            _optionsIconHover = style.GetIcon(_optionsIconName, RCEStyle.ImageType.Hover);

            _contextIconDefault = style.GetIcon(_contextIconName, RCEStyle.ImageType.Default);
            _contextIconHover = style.GetIcon(_contextIconName, RCEStyle.ImageType.Hover);

            _pythonIcon = style.GetIcon(_pythonIconName, RCEStyle.ImageType.Default);
            _csharpIcon = style.GetIcon(_csharpIconName, RCEStyle.ImageType.Default);
            _vbIcon = style.GetIcon(_vbIconName, RCEStyle.ImageType.Default);

            _collapseBoxBackground = theme == EditorTheme.Dark ? Color.FromGrayscale(0.2f) : Color.FromGrayscale(0.9f);

            // The selected tab background is the system highlight colour at half its alpha.
            Color sTabBackground = new Color(SystemColors.Highlight);
            sTabBackground.A *= 0.5f;
            _selectedTabBackground = sTabBackground;

            BackgroundColor = style.FieldColor;

            BorderColor = style.BorderColor;

            TabsChanged();
        }

        /// <summary>
        /// Wraps one Code with the layout and paint state of its tab.
        /// </summary>
        private class CodeTab
        {
            internal class TabRects
            {
                public RectangleF TabRect { get; set; }
                public RectangleF TitleRect { get; set; }
                public RectangleF IconRect { get; set; }
                public RectangleF CtxRect { get; set; }
                public RectangleF OptsRect { get; set; }
                public RectangleF CloseRect { get; set; }
            }
            /// <summary>
            /// Unset until the first paint; each paint then marks a tab visible, dragged, or hidden
            /// to the left or right.
            /// </summary>
            internal enum TabState
            {
                Unset,
                Visible,
                Dragged,
                HiddenLeft,
                HiddenRight
            }
            public CodeTab(Code code) => Code = code;

            public Code Code { get; }
            public Guid Id => Code.Id;
            internal string Title => Code.Title;
            internal string LanguageFamily => Code.Language.Id.Taxon.Family;
            internal bool Closable { get; set; } = true;
            internal string ToolTip { get; } = string.Empty;
            /// <summary>
            /// True whenever the code's storage status isn't Stored; it shows the unsaved dot.
            /// </summary>
            internal bool ShowMarker => Code.StoredStatus != Code.StorageStatus.Stored;

            /// <summary>
            /// RelRects come from CalcTabRects, relative to the tab; AbsRects come from the last
            /// paint in bar coordinates, null while the tab is hidden.
            /// </summary>
            internal TabRects RelRects { get; set; } = null;
            internal TabRects AbsRects { get; set; } = null;

            internal TabState State { get; set; } = TabState.Unset;
        }
    }
}
