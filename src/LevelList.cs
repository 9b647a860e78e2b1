/*
 * Plain data holder: marks a row of map indices as current or as a banner.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelList {

	public bool m_isCurrentLevel;
	public bool m_isBanner;
	public List<int> m_mapIndex = new List<int>();
}
