using System;
using System.Collections.Generic;

/// <summary>
/// Root of the exported game data XML (Resources/Game_Data): one entry per group, e.g.
/// &lt;CrafterExportData&gt;&lt;WorldData&gt;&lt;MainCategoryDataItems&gt;&lt;Name&gt;Group_General&lt;/Name&gt;
/// &lt;MainCategoryItems&gt;&lt;MainCategoryData&gt;... (see ToolData.cs).
/// </summary>
[Serializable]
public class CrafterExportData
{
	public List<MainCategoryDataItems> WorldData = new List<MainCategoryDataItems>();
}
