/*
 * Builds a one-triangle mesh that fans out from the local origin between two rotated copies of a
 * middle direction. The same three points are written into the given PolygonCollider2D, and into
 * the Light2D shape path mirrored through the origin. The caller gets back a mesh whose triangle
 * matches the collider's outline.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

namespace Utils
{
    public class MeshTools
    {
        public static Mesh CreateTriangleMesh(PolygonCollider2D collider, Light2D light, Vector2 middleDirection,
            float leftAngle, float rightAngle, float leftDistance, float rightDistance)
        {
            // A zero vector cannot be normalized, so straight down is used instead.
            if (middleDirection.magnitude == 0)
                middleDirection = Vector2.down;
            Mesh mesh = new Mesh();
            middleDirection = middleDirection.normalized;
            // Renormalizing after rotation makes each edge exactly its given distance long:
            // leftDistance 3 puts vertex 1 three units from the origin.
            Vector2 vectorLeft = tools.rotateVector2D(middleDirection, leftAngle).normalized;
            Vector2 vectorRight = tools.rotateVector2D(middleDirection, rightAngle).normalized;
            Vector3 localVertex0 = Vector3.zero;
            Vector3 localVertex1 = new Vector3(vectorLeft.x * leftDistance, vectorLeft.y * leftDistance, 0);
            Vector3 localVertex2 = new Vector3(vectorRight.x * rightDistance, vectorRight.y * rightDistance, 0);
            // The Vector3 vertices convert to Vector2 here, dropping their zero z.
            collider.points = new Vector2[] {localVertex0, localVertex1, localVertex2};
            // Both far vertices are negated and put in swapped order, so the light's triangle is
            // the collider's turned 180 degrees about the origin.
            tools.SetShapePath(light, new Vector3[] {localVertex0, -localVertex2, -localVertex1});
            Vector3[] vertices =
            {
                localVertex0,
                localVertex1,
                localVertex2
            };
            mesh.vertices = vertices;
            int[] tris =
            {
                0, // tri 1
                1,
                2
            };
            mesh.triangles = tris;
            Vector3[] normals =
            {
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward
            };
            mesh.normals = normals;
            // UVs put the origin at (0,0), the left edge's end at (1,0) and the right edge's end
            // at (0,1).
            Vector2[] uv =
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1)
            };
            mesh.uv = uv;
            return mesh;
        }
    }
}
