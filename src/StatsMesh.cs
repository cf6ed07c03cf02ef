/*
 * Turns a four-vertex sprite quad into a fill bar. CreateStatMesh keeps copies of the original
 * vertices and UVs and decides from the first two UVs whether the texture runs horizontally.
 * SetRatio then slides vertices 1 and 3 between the original x positions of vertices 0 and 1 and
 * moves their UVs to match, so the bar shows a cropped rather than stretched part of the texture.
 * SetColor tints the sprite, either directly or by sampling a color gradient. When the mesh or
 * sprite is missing, setup only logs and leaves the fields empty.
 */
using System;
using UnityEngine;

public class StatsMesh
{
    public tk2dSprite _Sprite;
    public MeshFilter _MeshFilter;

    public Vector3[] OriginalVerts;
    public Vector2[] OriginalUVs;

    private bool IsHorizontal;

    public float _ratio {
        get;
        private set;
    }


    public StatsMesh(tk2dSprite sprite)
    {
        MeshFilter meshFilter = sprite.GetComponent<MeshFilter>();

        // A sprite without a usable mesh only logs an error, leaving every field unset.
        if (meshFilter == null || meshFilter.mesh == null || meshFilter.mesh.vertexCount <= 0)
        {
            Debug.LogError("StatsMesh() sprite parameter is missing mesh, spriteName=" + sprite.name);
            return;
        }

        CreateStatMesh(meshFilter, sprite);

    }


    public StatsMesh(MeshFilter filter, tk2dSprite sprite)
    {
        CreateStatMesh(filter, sprite);
    }


    private void CreateStatMesh(MeshFilter filter, tk2dSprite sprite)
    {
        if (filter == null || filter.mesh == null || filter.mesh.vertexCount <= 0)
        {
            Debug.LogWarning(" CreateStatMesh() mesh problem"); 
            if (filter != null)
            {
                Debug.LogWarning(" filter name=" + filter.name);
            }

            if (sprite != null)
            {
                Debug.LogWarning(" sprite name=" + sprite.name);
            }
        
        	return;
        }

        if (sprite == null)
        {
            Debug.LogWarning(" CreateStatMesh() sprite null!!");
            if (filter != null)
            {
                Debug.LogWarning(" filter name=" + filter.name);
            }

            if (sprite != null)
            {
                Debug.LogWarning(" sprite name=" + sprite.name);
            }
        
            return;
        }
        
        if (filter != null)
        {
            Debug.LogWarning(" CreateStatMesh() filter name="+filter.name);
        }
        
        if (sprite != null)
        {
            Debug.LogWarning(" CreateStatMesh()  sprite name="+sprite.name);
        }

        _MeshFilter = filter;
        _Sprite = sprite;
        OriginalVerts = new Vector3[filter.mesh.vertices.Length];
        filter.mesh.vertices.CopyTo(OriginalVerts, 0);
        OriginalUVs = new Vector2[filter.mesh.uv.Length];
        filter.mesh.uv.CopyTo(OriginalUVs, 0);

        Vector2[] myUVs = filter.mesh.uv;
        // Equal y on UVs 0 and 1 means the texture runs along U between those corners, so SetRatio
        // edits U; otherwise it edits V.
        IsHorizontal = (myUVs[0].y == myUVs[1].y);
    }


    public void SetRatio(float ratio)
    {
        // Example: original x of vertices 0 and 1 at 0 and 2 with ratio 0.25 puts vertex 1 at x =
        // 0.5 and its UV a quarter of the way from UV 0 to UV 1; vertex 3 then copies both.
        ratio = Mathf.Clamp01(ratio);
        _ratio = ratio;
        Vector3[] verts = _MeshFilter.mesh.vertices;
        Vector2[] uv = _MeshFilter.mesh.uv;

        // Computed from the original copies rather than the current mesh, so repeated calls never
        // compound.
        verts[1] = new Vector3(OriginalVerts[0].x + ((OriginalVerts[1].x - OriginalVerts[0].x) * ratio), verts[1].y,
            verts[1].z);

        if (IsHorizontal)
        {
            uv[1].x = OriginalUVs[0].x + ((OriginalUVs[1].x - OriginalUVs[0].x) * ratio);
        } else
        {
            uv[1].y = OriginalUVs[0].y + ((OriginalUVs[1].y - OriginalUVs[0].y) * ratio);
        }

        verts[3] = new Vector3(verts[1].x, verts[3].y, verts[3].z);

        if (IsHorizontal)
        {
            uv[3].x = uv[1].x;
        }
        else
        {
            uv[3].y = uv[1].y;
        }

        // Mesh arrays are returned as copies, so the edited arrays must be assigned back for the
        // change to show.
        _MeshFilter.mesh.uv = uv;
        _MeshFilter.mesh.vertices = verts;
    }


    public void SetColor(Color color)
    {
        // The assignment is skipped when the color is unchanged.
        if (color != _Sprite.color)
        {
            _Sprite.color = color;
        }
    }


    public void SetColor(Color[] colorGradient, float amt, float maxAmt)
    {
        // Splits 0..maxAmt into Length - 1 equal segments. Example with 3 colors, maxAmt 100, amt
        // 75: the segment size is 50, the index is 1 and the fade is 0.5, giving halfway between
        // colors 1 and 2. An amt of 100 gives index 2 and the last color.
        float segmentSize = maxAmt / (colorGradient.Length - 1);


        float segIndex = amt / segmentSize;
        int gradIndex = (int)(segIndex);
        float fadeValue = (amt - (segmentSize * gradIndex)) / segmentSize;
        gradIndex = Mathf.Clamp(gradIndex, 0, colorGradient.Length - 1);
        int gradIndex2 = Mathf.Clamp(gradIndex + 1, 0, colorGradient.Length - 1);

        Color c = Color.Lerp(colorGradient[gradIndex], colorGradient[gradIndex2], fadeValue);

        SetColor(c);
    }
}
