/*
 * Tints a UI graphic's vertices with a two-colour gradient. ModifyMesh reads the triangle stream,
 * finds the vertical or horizontal extent of all vertices, colours each vertex by its relative
 * position along that extent, then rewrites the stream.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


[AddComponentMenu("UI/Effects/Gradient")]
public class UI_Gradient : BaseMeshEffect
{
    [SerializeField]
    public Type GradientType;
	
	/// <summary>
	/// Subtracted from each vertex's relative position before blending; Color32.Lerp clamps the
	/// result to 0..1, so larger shifts saturate into a single colour.
	/// </summary>
	[SerializeField]
	[Range(-1.5f, 1.5f)]
    public float Offset;
    
	[SerializeField]
    private Color32 StartColor = Color.white;

    [SerializeField]
    private Color32 EndColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        var vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        if (vertexList == null || vertexList.Count == 0){return;}

        int count = vertexList.Count;
        
		switch(GradientType)
		{
			case Type.Vertical:
			float min = vertexList[0].position.y;
			float max = vertexList[0].position.y;
			float temp = 0;
			for (int i = count - 1; i >= 1; --i)
			{
				temp = vertexList[i].position.y;
				if(temp > max)
				{
					max = temp;
				}
				else if(temp < min)
				{
					min = temp;
				}
			}
        
			float mul1 = (1f / (max - min));
			for (int i = count - 1; i >= 0; --i)
			{
				var v = vertexList[i];
				// The bottom edge gets EndColor and the top edge StartColor. With y running from 0
				// to 100 and Offset 0, a vertex at 25 blends a quarter of the way toward
				// StartColor; with Offset 0.5 it stays pure EndColor.
				v.color = Color32.Lerp(EndColor, StartColor, ((v.position.y - min) * mul1) - Offset) ;
				vertexList[i] = v;
			}
			break;

			case Type.Horizontal:
			float min1 = vertexList[0].position.x;
			float max1 = vertexList[0].position.x;
			float temp1 = 0;
			for (int i = count - 1; i >= 1; --i)
			{
				temp1 = vertexList[i].position.x;
				if(temp1 > max1)
				{
					max1 = temp1;
				}
				else if(temp1 < min1)
				{
					min1 = temp1;
				}
			}
			
			float mul2 = (1f / (max1 - min1));
			for (int i = count - 1; i >= 0; --i)
			{
				var v = vertexList[i];
				// Horizontal runs the other way: the left edge gets StartColor and the right edge
				// EndColor.
				v.color = Color32.Lerp(StartColor, EndColor, ((v.position.x - min1) * mul2) - Offset);
				vertexList[i] = v;
			}
			break;
			
			default:break;
		}
		
		// The stream is replaced as a whole; in the default case it is written back unchanged.
		vh.Clear();
		vh.AddUIVertexTriangleStream(vertexList);
    }
	
	public enum Type
    {
        Vertical = 0,
        Horizontal = 1,
    }
}
