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
