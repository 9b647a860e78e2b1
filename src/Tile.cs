/*
 * A grid cell UI component that keeps four wall flags, shows or hides the matching wall images,
 * and can record enabled walls as two-point line segments in TileManager's shared lists. Awake
 * caches the Image and RectTransform, and the color methods do nothing without the Image.
 * ResetTile restores every wall and clears the cell's state so the tile can be reused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class Tile : MonoBehaviour
{

    [HideInInspector] public int m_tileNum;

    [HideInInspector] public Vector2 m_pos;

    public TileType m_tileType;

    public List<Image> m_imageWall;

    [HideInInspector] public bool m_isChecked;

    [HideInInspector] public bool m_isPathChecked;

    [HideInInspector] public Image m_image;
    [HideInInspector] public RectTransform m_rectTransform;
    public Color m_originTileColor = new Color(0f, 0f, 0f);
    public Color m_wallColor = new Color(1f, 1f, 1f);
    /// <summary>
    /// Index 0 is the left side, 1 the right, 2 the top and 3 the bottom, going by the offsets
    /// SetWall uses.
    /// </summary>
    [HideInInspector] public List<bool> m_isWall = new List<bool> {true, true, true, true};

    void Awake()
    {
        if (GetComponent<Image>() != null)
        {
            m_image = GetComponent<Image>();
        }

        if (GetComponent<RectTransform>() != null)
        {
            m_rectTransform = GetComponent<RectTransform>();
        }
    }


    void Start()
    {
        for (int i = 0; i < m_imageWall.Count; i++)
        {
            m_imageWall[i].color = m_wallColor;
        }
    }


    /// <summary>
    /// The image toggle is guarded because m_imageWall may hold fewer images than there are flags,
    /// but m_isWall is not guarded. A disabled wall only clears its flag and records no segment.
    /// </summary>
    public void SetWall(int index, bool isEnable, bool isGenerate)
    {
        if (m_imageWall.Count > index)
        {
            m_imageWall[index].enabled = isEnable;
        }

        m_isWall[index] = isEnable;

        float xStart = 0, yStart = 0, xEnd = 0, yEnd = 0;

        if (isEnable == true)
        {
            // Each segment lies 1 unit from the center and overhangs by 0.2 at both ends. For
            // example, a tile at (5,3) with index 0 gives (4,1.8) to (4,4.2).
            if (index == 0)
            {
                xStart = transform.position.x - 1;
                yStart = transform.position.y - 1.2f;
                xEnd = transform.position.x - 1;
                yEnd = transform.position.y + 1.2f;
            }

            else if (index == 1)
            {
                xStart = transform.position.x + 1;
                yStart = transform.position.y - 1.2f;
                xEnd = transform.position.x + 1;
                yEnd = transform.position.y + 1.2f;
            }

            else if (index == 2)
            {
                xStart = transform.position.x - 1.2f;
                yStart = transform.position.y + 1;
                xEnd = transform.position.x + 1.2f;
                yEnd = transform.position.y + 1;
            }
            else if (index == 3)
            {
                xStart = transform.position.x - 1.2f;
                yStart = transform.position.y - 1;
                xEnd = transform.position.x + 1.2f;
                yEnd = transform.position.y - 1;
            }

            // When isGenerate is true, only the flag and image are updated.
            if (isGenerate == false)
            {
                DrawLine(new Vector2(xStart, yStart), new Vector2(xEnd, yEnd));
            }
        }
    }

    public bool IsWall(int index)
    {
        return m_isWall[index];
    }

    public void ResetTile()
    {
        for (int i = 0; i < m_isWall.Count; i++)
        {
            if(m_imageWall.Count > i)
            {
                m_imageWall[i].enabled = true;
            }
            
            m_isWall[i] = true;
        }

        m_tileNum = 0;
        m_tileType = TileType.None;
        m_pos = new Vector2(0f, 0f);
        m_isChecked = false;
        m_isPathChecked = false;
        SetOriginColor();
    }

    public void SetOriginColor()
    {
        if (m_image != null)
        {
            m_image.color = m_originTileColor;
        }
    }

    public void SetColor(Color color)
    {
        if (m_image != null)
        {
            m_image.color = color;
        }
    }


    void DrawLine(Vector2 startPos, Vector2 endPos)
    {
        List<Vector2> line = new List<Vector2>();
        line.Add(startPos);
        line.Add(endPos);

        // The tile number modulo m_maxLines picks the bucket, so tile 7 with 3 buckets uses bucket
        // 1. The color list at the same index receives one black entry per line, keeping the two
        // lists parallel.
        TileManager.Instance.m_drawLines[m_tileNum % TileManager.Instance.m_maxLines].Add(line);

        TileManager.Instance.m_posChecker.Add(line);

        TileManager.Instance.m_drawLineColors[m_tileNum % TileManager.Instance.m_maxLines].Add(new Color32(0, 0, 0, 255));
    }
}
