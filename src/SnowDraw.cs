using System;
using System.Collections.Generic;
using System.Linq;

namespace Snow
{
    /// <summary>
    /// 图纸：图元向它报告
    /// </summary>
    public class SnowDraw
    {
        public string DefaultLayer = "";

        public List<Entity> Entities = new List<Entity>();

        public void Add(Entity e)
        {
            e.setDoc(this);
            Entities.Add(e);
        }

        /// <summary>
        /// Reached by Entity.Created: keeps the entity if it is not yet kept and tells it.
        /// </summary>
        public void Created(Entity e)
        {
            if (!Entities.Contains(e))
            {
                Entities.Add(e);
            }
            e.CreatedEvent();
        }

        /// <summary>
        /// Draws the entity into a GeometryRegion and hands back its box.
        /// </summary>
        public void GetBoundingBox(Entity e, ref Point3d min, ref Point3d max)
        {
            GeometryRegion r = new GeometryRegion();
            e.Draw(r);
            if (r.HasPoints)
            {
                min = new Point3d(r.X1, r.Y1, r.Z1);
                max = new Point3d(r.X2, r.Y2, r.Z2);
            }
        }

        /// <summary>
        /// The layer names in use, DefaultLayer first, once each.
        /// </summary>
        public void GetListAll(List<string> ls)
        {
            foreach (string name in new[] { DefaultLayer }.Concat(Entities.ConvertAll(e => e.Layer)))
            {
                if (name != null && !ls.Contains(name))
                {
                    ls.Add(name);
                }
            }
        }
    }
}
