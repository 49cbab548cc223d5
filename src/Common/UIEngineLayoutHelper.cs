/*
 * Works out where UI elements go, either in row-wrapping auto layout or centered in grid cells.
 * LoadSetting has to be called first; it copies the gaps, origin, items per line and grid size
 * from a UIContainer, takes the element size from the defaults, and puts the cursor on the first
 * element. Each NextElementLocation call returns the cursor position and then moves it right, or
 * to the start of the next row after every ItemsNumPerLine elements. GetActualGridLocation does
 * not use the cursor, and Reset rewinds the cursor without changing the settings.
 */
using RalsaTia.Data;

namespace RalsaTia.Common {
    internal sealed class UIEngineLayoutHelper {
        /// <summary>
        /// A 1-based index of the element the next NextElementLocation call will return, used to
        /// detect the end of a row.
        /// </summary>
        int currentNum = 0;
        float currentX;
        float currentY;
        public int ItemsPerLine { get; private set; }               // each line has items-number.
        public float LayoutGapX { get; private set; }               // layout's distance from lefter element.
        public float LayoutGapY { get; private set; }               // layout's distance from topper element.
        public float FirstElemX { get; private set; }               // the first element's X location.
        public float FirstElemY { get; private set; }               // the first element's Y location.
        public int ItemsNumPerLine { get; private set; }            // every line's element number.
        public float ElementSizeW { get; private set; }             // every element's width.
        public float ElementSizeH { get; private set; }             // every element's hegith.
        public float GridSizeW { get; private set; }                // every grid control widith.
        public float GridSizeH { get; private set; }                // every grid control height.

        public void LoadSetting(UIContainer container, UIConfigParamsDefault paramsDefault) {
            LayoutGapX = container.LayoutGapX;
            LayoutGapY = container.LayoutGapY;
            FirstElemX = container.OriginX;
            FirstElemY = container.OriginY;
            ItemsNumPerLine = container.ItemsNumLine;
            GridSizeW = container.GridWidth;
            GridSizeH = container.GridHeight;
            ElementSizeW = paramsDefault.ElementWidth;
            ElementSizeH = paramsDefault.ElementHeight;
            // Starting at 1 makes currentNum % ItemsNumPerLine reach 0 exactly on the last element
            // of each row.
            currentNum = 1;
            currentX = FirstElemX;
            currentY = FirstElemY;
        }

        public bool NextElementLocation(out float x, out float y) {
            x = 0; y = 0;
            // Guards the modulo below against a DivideByZeroException, which is also the case
            // before LoadSetting runs; the caller gets false and (0, 0).
            if (ItemsNumPerLine == 0) {
                MessageCenter.PushMessageByType("配置了错误的每行元素数，无法按照自动布局生成元素。", EMessageClass.Information);
                return false;
            }
            x = currentX;
            y = currentY;
            // change the current x and y for the next element.
            if (currentNum % ItemsNumPerLine == 0) {
                currentY = (currentY + ElementSizeH + LayoutGapY);
                currentX = FirstElemX;
            } else currentX = (currentX + ElementSizeW + LayoutGapX);
            currentNum++;
            return true;
        }
        public UIElementLocation GetActualGridLocation(int gridX, int gridY) {
            // The cell origin is offset by the gap, not by FirstElemX, and the element is centered
            // in its cell. With gap 5, cell width 100, element width 60 and gridX 2, x = 5 + 200 +
            // 20 = 225. An element wider than its cell gets a negative centering offset.
            float x = LayoutGapX + gridX * GridSizeW + (GridSizeW - ElementSizeW) / 2.0f;
            float y = LayoutGapY + gridY * GridSizeH + (GridSizeH - ElementSizeH) / 2.0f;
            return new UIElementLocation(x, y);
        }

        public void Reset() {
            currentNum = 1;
            currentX = FirstElemX;
            currentY = FirstElemY;
        }
    }
}
