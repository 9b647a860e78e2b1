// Stand-in for the Vectrosity line-drawing plug-in (not the real package): a discrete line (two points a
// segment) that keeps its points and canvas; Draw records what would be drawn, as there is no renderer.
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

namespace Vectrosity
{
    public class VectorLine
    {
        static readonly List<VectorLine> s_all = new List<VectorLine>();

        public string name;
        public List<Vector2> points2;
        public Texture texture;
        public List<Vector2> drawnPoints;

        static VectorLine()
        {
            Player.Resetting += () => s_all.Clear();
        }

        public VectorLine(string name, List<Vector2> points, float width)
        {
            this.name = name;
            points2 = points ?? new List<Vector2>();
            s_all.Add(this);
        }

        // Host side: every line made since the last reset; the host shows those whose canvas is alive and active.
        public static IReadOnlyList<VectorLine> all => s_all;

        public GameObject canvas { get; private set; }

        public void SetCanvas(GameObject canvas, bool worldPositionStays)
        {
            this.canvas = canvas;
        }

        public void Resize(int newCount)
        {
            if (newCount < 0)
            {
                newCount = 0;
            }
            if (points2.Count > newCount)
            {
                points2.RemoveRange(newCount, points2.Count - newCount);
            }
            while (points2.Count < newCount)
            {
                points2.Add(Vector2.zero);
            }
        }

        // Width and colours are not kept: nothing draws them.
        public void SetColor(Color32 color)
        {
        }

        public void SetColors(List<Color32> lineColors)
        {
        }

        public void Draw()
        {
            drawnPoints = new List<Vector2>(points2);
        }
    }
}
