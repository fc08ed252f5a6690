using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using CS.Base.Doc;

namespace CS.Rescue.Map
{
    /// <summary>
    /// Draws the obstacle bitmaps of a map from its scene objects: each Entity object's mesh
    /// (a Wavefront .obj file in the map's Entity folder) is seen from above, turned by the
    /// object's yaw and filled black at its place on a white bitmap (see FieldDesigner for the
    /// colours and the pixel mapping).
    /// </summary>
    public class ObjToBMP
    {
        /// <summary>
        /// Redraws bmpA from World1 and bmpB from World2, keeping each bitmap's size (a missing
        /// bitmap is made 240 x 180).
        /// </summary>
        public void SaveObstacleBMP(string entityDir, VirtualEnv ve, string bmpA, string bmpB)
        {
            entityDir = CSF.NativePath(entityDir);
            SaveWorld(entityDir, ve, ve.World1, CSF.NativePath(bmpA));
            SaveWorld(entityDir, ve, ve.World2, CSF.NativePath(bmpB));
        }

        void SaveWorld(string entityDir, VirtualEnv ve, FieldWorld world, string file)
        {
            Size size = new Size(240, 180);
            if (File.Exists(file))
                using (Image old = Image.FromFile(file)) size = old.Size;

            using (Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    foreach (FieldObject fo in world.FieldObjects)
                    {
                        if (fo.ObjType != FieldObjectType.Entity) continue;
                        Mesh mesh = Mesh.Load(Path.Combine(entityDir, ve.GetObjFN(fo.ObjID)));
                        double yaw = fo.Rot * Math.PI / 180;
                        float cos = (float)Math.Cos(yaw), sin = (float)Math.Sin(yaw);
                        foreach (int[] face in mesh.Faces)
                        {
                            PointF[] points = new PointF[face.Length];
                            for (int i = 0; i < face.Length; i++)
                            {
                                PointF v = mesh.Vertices[face[i]];
                                float x = fo.CX + v.X * cos + v.Y * sin;
                                float z = fo.CY - v.X * sin + v.Y * cos;
                                points[i] = new PointF((0.5f - x / world.Dimension.X) * size.Width,
                                    (0.5f - z / world.Dimension.Y) * size.Height);
                            }
                            g.FillPolygon(Brushes.Black, points);
                        }
                    }
                }
                bitmap.Save(file, ImageFormat.Bmp);
            }
        }

        /// <summary>A mesh seen from above: its vertices' x and z, and its faces as vertex indexes.</summary>
        class Mesh
        {
            public List<PointF> Vertices = new List<PointF>();
            public List<int[]> Faces = new List<int[]>();

            public static Mesh Load(string file)
            {
                Mesh mesh = new Mesh();
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 4 && parts[0] == "v")
                        mesh.Vertices.Add(new PointF(Number(parts[1]), Number(parts[3])));
                    if (parts.Length >= 4 && parts[0] == "f")
                    {
                        int[] face = new int[parts.Length - 1];
                        for (int i = 1; i < parts.Length; i++)
                        {
                            // "f 1/1/1 ..." : the vertex index comes first; negative counts back.
                            int index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                            face[i - 1] = index > 0 ? index - 1 : mesh.Vertices.Count + index;
                        }
                        mesh.Faces.Add(face);
                    }
                }
                return mesh;
            }

            static float Number(string s)
            {
                return float.Parse(s, CultureInfo.InvariantCulture);
            }
        }
    }
}
