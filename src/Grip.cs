/*
 * Represents a handle at a point on an entity: it draws itself as a square marker with OpenGL
 * calls and answers hit tests. Data carries a caller-defined payload, and MoveGripPoints is an
 * optional callback taking the entity, the grip and a vector, which the constructor leaves null.
 * MouseDown, MouseMove, Pick and Draw are virtual so subclasses can replace them; the base
 * MouseDown and MouseMove do nothing.
 */
using System;


namespace Snow
{
    public class Grip
    {
        const uint GL_QUADS = 0x0007;

        public Point3d Point;
        public object Data;
        public bool isSele;

        public bool isButton;
        public Entity entity;

        public Func<Entity, Grip, Vector3d, bool> MoveGripPoints;

        public Grip(Entity e, Point3d pt, object obj)
        {
            Point = pt;
            entity = e;
            Data = obj;
            MoveGripPoints = null;
            isButton = false;
        }

        /// <summary>
        /// Draws an outer square of half-width 6*z in gray, or red when selected, then an inner
        /// square of half-width 5*z in blue. When selected the colour stays red, so the whole
        /// marker is red.
        /// </summary>
        public virtual void Draw(Geometry g, double z)
        {
            double t = 6 * z;
            if (!isSele)
            {
                Module1.glColor3ub(91, 91, 91);
            }
            else
            {
                Module1.glColor3ub(255, 0, 0);
            }

            Module1.glBegin(GL_QUADS);
            Module1.glVertex2d(Point.X - t, Point.Y - t);
            Module1.glVertex2d(Point.X - t, Point.Y + t);
            Module1.glVertex2d(Point.X + t, Point.Y + t);
            Module1.glVertex2d(Point.X + t, Point.Y - t);
            Module1.glEnd();

            t = 5 * z;

            if (!isSele)
            {
                Module1.glColor3ub(0, 127, 255);
            }

            Module1.glBegin(GL_QUADS);
            Module1.glVertex2d(Point.X - t, Point.Y - t);
            Module1.glVertex2d(Point.X - t, Point.Y + t);
            Module1.glVertex2d(Point.X + t, Point.Y + t);
            Module1.glVertex2d(Point.X + t, Point.Y - t);
            Module1.glEnd();
        }
        public virtual bool MouseDown(System.Drawing.Point mpt, System.Drawing.Point gpt)
        {
            return false;
        }
        public virtual void MouseMove(System.Drawing.Point mpt, System.Drawing.Point gpt)
        {

        }
        /// <summary>
        /// A hit needs both axis distances between the two screen points to be under 8 pixels,
        /// which is a 15 by 15 box.
        /// </summary>
        public virtual bool Pick(System.Drawing.Point mpt, System.Drawing.Point gpt)
        {
            return Module1.abs(mpt.X - gpt.X) < 8 && Module1.abs(mpt.Y - gpt.Y) < 8;
        }
    }
}
