using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/**
 * simple script that allows u to modify size of ur grid and still centers the items
 * in the grid container ( so they will be aligned in center )
 * For this script to work, the != anchor must be center <-> center != and also :
 * 
 *  parent        centerGridPosition
 *  pivot            pivot == center
 * 
 * Example is shown below :
 * 
 *  localscale : ( if u are not using this script, the default is 1 )
 *  listsize5   listsize7    listsize9
 *    _____       _____        _____
 *   |  _  |     |  _    |     |  _      |
 *   | | | |     | | |   |     | | | |
 *   | | | |     | | |   |     | | | |
 *   | | | |     | | |   |     | | | |
 *   | |_| |     | |_|   |     | |_| | <-- item
 *   |     |     |       |      |       |
 *   |     |     |       |      |       |
 *   |_____|     |_____|     |_____| <-- gridContainer
 * 
 *  localScale 0.8  localScale 0.65   localScale 0.5
 */
[ExecuteInEditMode]
public class UIGridCenterReposition : MonoBehaviour
{
  [System.Serializable]
  public class ResizeData
  {
    public int listSize;
    public float size;
  }
 
  public bool centerGridPosition = true;
 public UIGrid uiGrid;
 public ResizeData[] repositionData;
 public bool refresh;
 Vector3 normalPosition;
 float normalCellWidth;
 float normalCellHeight;
 Dictionary<Transform,Vector3> normalScales = new Dictionary<Transform,Vector3>();
 bool setup;
 
 void Awake ()
 {
  if(!uiGrid)
   uiGrid = GetComponent<UIGrid>();
 if(uiGrid&&Application.isPlaying)
   Setup(uiGrid);
 }
 
 void Update () 
 {
  if(refresh)
  {
   refresh=false;
   if(!uiGrid)
    uiGrid = GetComponent<UIGrid>();
   if(uiGrid)
    Setup(uiGrid);
  }
 }
 
 public void Setup (UIGrid grid)
 {
  uiGrid = grid;
  // Subscribes only if no handler targets this instance, so repeated Setup calls on refresh do not
  // scale items twice.
  if(grid.OnPreReposition == null || !grid.OnPreReposition.GetInvocationList().Where(entry => entry.Target == this).Any())   
    grid.OnPreReposition += OnPreReposition;
  if(grid.OnPostReposition == null || !grid.OnPostReposition.GetInvocationList().Where(entry => entry.Target == this).Any())
    grid.OnPostReposition += OnPostReposition; 
  // The unscaled position and cell sizes are captured here and every scaling step is applied from
  // them, so scale does not compound across repositions.
  normalPosition = grid.transform.localPosition;
  normalCellWidth =grid.cellWidth;
  normalCellHeight =grid.cellHeight;
 }
 
 void OnPreReposition(UIGrid grid,List<Transform> list) 
 {
  ResizeData data = GetResizeData(list.Count);
  //Change Local Scale for childern
  if(data!=null)
  {//Because of reposition by "data", so need to add
   grid.cellHeight = normalCellHeight*data.size;
   grid.cellWidth = normalCellWidth*data.size;
   foreach(Transform trans in list) 
   {
    // Child scales are rebuilt from each item's first seen scale, like the cell sizes, which are
    // rebuilt from the saved values.
    Vector3 normalScale;
    if(!normalScales.TryGetValue(trans, out normalScale))
    {
     normalScale = trans.localScale;
     normalScales[trans] = normalScale;
    }
    trans.localScale = normalScale*data.size;
   }
  }
 }
 void OnPostReposition(UIGrid grid,List<Transform> list) 
 {
 
    if (centerGridPosition)
    {

        Vector3 pos = normalPosition;
        switch (grid.arrangement)
        {
            case UIGrid.Arrangement.Horizontal:
                float offsetX = 0;
                // Centers the row on the saved position: 5 items with a cell width of 100 give an
                // offset of (5-1)*0.5*100 = 200.
                offsetX = (list.Count - 1) * 0.5f;
                offsetX *= grid.cellWidth;
                pos.x = normalPosition.x - offsetX; break;
            case UIGrid.Arrangement.Vertical:
                float offsetY = 0;
                offsetY = (list.Count - 1) * 0.5f;
                offsetY *= grid.cellHeight;
                // A vertical grid grows downward, so it is shifted up by the same half-span.
                pos.y = normalPosition.y + offsetY; break;
            default:
                break;
        }
        grid.transform.localPosition = pos;
    }
 }

 private ResizeData GetResizeData(int listSize)
 {
  ResizeData data=null;
  for(int i=0;i<repositionData.Length;i++)
  {
   // Entries are expected in ascending listSize order. The last entry at or below the count wins,
   // and an exact match returns at once; null means no entry applies and the scale is left as it
   // is.
   if(listSize>=repositionData[i].listSize)
   {
    data=repositionData[i];
    if(data.listSize==listSize)
     return data;
   }
  }
  return data;
 }

}
