/*
 * Styles a stroke's LineRenderer with PaintManager's current colour, brush size and sort order the
 * first time the object is enabled. Later re-enables keep that styling unless LineRenderSetting is
 * called again.
 */
using UnityEngine;

namespace TelriZa.Paint
{
    public class LineRendereSetting : MonoBehaviour
    {
        [SerializeField] private LineRenderer m_LineRenderer;

        bool isSettingApplyed;

        private void OnEnable()
        {
            if (!isSettingApplyed)
            {
                LineRenderSetting();
            }
        }

        public void LineRenderSetting()
        {
            m_LineRenderer.material.color = PaintManager.Manager.PaintColor;
            m_LineRenderer.startWidth = PaintManager.Manager.BrushSize;
            m_LineRenderer.sortingOrder = PaintManager.Manager.GetLineSortOder;

            isSettingApplyed = true;
        }
    }
}
