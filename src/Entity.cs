/*
 * The base class for drawable entities. It holds colour, layer, selection and visibility, and
 * keeps a document reference typed only as object. It calls back into that document by looking up
 * methods by name and parameter types with reflection, so the document class is not fixed. Virtual
 * members are empty defaults for subclasses to override. The WriteFiele and ReadFiele pair also
 * drives Copy, which round-trips the entity through an in-memory SnowFile. Late-bound get and set
 * helpers reach members by name through the Visual Basic runtime.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms.Design;
using System.Drawing;
using Microsoft.VisualBasic.CompilerServices;
namespace Snow
{
    /// <summary>
    /// This attribute can go on classes and properties and carries a Matching flag and an integer
    /// Mark; properties below set Matching to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class EntityAttribute : Attribute
    {
        public bool Matching = false;
        public int Mark;
    }



    /// <summary>
    /// Supplies the layer drop-down for the property grid from the edited entity's document.
    /// </summary>
    class WuliliangConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public void GetListAll(Entity e, List<string> ls)
        {
            object[] pars = null;
            MethodInfo method = null;
            Type[] ts = null;
            // With no document the list stays empty.
            if (e.Doc()==null)
            {
                return;
            }

            ts=new Type[1];
            ts[0] = typeof(List<string>);
            // Only a public GetListAll(List<string>) on the document's runtime type is used; if
            // none exists, the list stays empty.
            method = e.Doc().GetType().GetMethod("GetListAll", ts);
            if (method != null)
            {
                pars=new object[1];
                pars[0] = ls;

                method.Invoke(e.Doc(), pars);
            }
        }
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> dics = null;
            Entity e = null;
            // The edited instance is cast to Entity, so this converter works only while the grid
            // is showing one Entity.
            e = (Entity)context.Instance;
            dics = new System.Collections.Generic.List<string>();
            this.GetListAll(e, dics);
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(dics.ToArray());
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the grid accepts only names from the list.
            return true;
        }
    }
    public class Entity
    {
        internal object doc;
        /// <summary>
        /// The layer is filled only while it is still null. A SnowDraw document gives its
        /// DefaultLayer and any other document gives "". An existing layer, even "", is kept, and
        /// passing null clears the document but not the layer.
        /// </summary>
        internal void setDoc(Object sn)
        {
            doc = sn;
            if (sn!=null)
            {
                if (Layer==null)
                {
                    // This is an exact type match, so a subclass of SnowDraw takes the "" branch.
                    if (sn.GetType()==typeof(Snow.SnowDraw))
                    {
                        Layer=((SnowDraw)sn).DefaultLayer;
                    }
                    else
                    {
                        Layer="";
                    }
                }
            }
        }
        public  object Doc()
        {

            return this.doc;

        }
        public Entity()
        {
            // The static DefaultColor is read at construction, so changing it later affects only
            // entities created afterwards.
            this.color = Entity.DefaultColor;
        }
        #region public
        public bool isSelected = false;
        public bool Visible = true;
        public Color color;
        public string Layer;
        public static Color DefaultColor = Color.White;
        #endregion
        #region Doc
        public void Created()
        {
            object[] pars = null;
            Type[] ts = null;
            MethodInfo method = null;
            if (this.doc==null)
            {
                return;
            }
            ts = new Type[1];
            ts[0] = typeof(Entity);
            // The document type must declare a public Created(Entity) for the reflective call to
            // run.
            method = this.doc.GetType().GetMethod("Created", ts);
            pars = new object[1];
            pars[0] = this;

            method.Invoke(this.doc, pars);
        }
        public virtual void CreatedEvent()
        {

        }
        /// <summary>
        /// The document writes the box into the argument array, and it is copied back into the
        /// ref parameters.
        /// </summary>
        public void GetBoundingBox(ref Point3d minPoint, ref Point3d maxPoint)
        {
            object[] pars = null;
            Type[] ts = null;
            MethodInfo method = null;
            if (this.doc == null)
            {
                return;
            }
            // The types built with MakeByRefType match a method shaped like GetBoundingBox(Entity,
            // ref Point3d, ref Point3d).
            ts = new Type[3];
            ts[0] = typeof(Entity);
            ts[1] = typeof(Point3d).MakeByRefType();
            ts[2] = typeof(Point3d).MakeByRefType();
            method = this.doc.GetType().GetMethod("GetBoundingBox", ts);
            pars = new object[3];
            pars[0] = this;
            pars[1] = minPoint;
            pars[2] = maxPoint;
            method.Invoke(this.doc, pars);
            // With no document, the method returns early and both points keep the values passed
            // in.
            minPoint = (Point3d)pars[1];
            maxPoint = (Point3d)pars[2];
        }
        #endregion
        #region virtual

        public virtual void Draw(Geometry e)
        {
            return;
        }

        public virtual void GetGripPoints(System.Collections.Generic.List<Grip> grips)
        {
            
        }
        public virtual void MoveGripPoints(Grip g, Vector3d offset)
        {
          

        }
        public virtual void WriteFiele(SnowFile f)
        {
            // Subclasses call this first, so colour and then layer lead every written record.
            f.WriteColor(this.color);
            f.WriteString(this.Layer);
        }
        public virtual void ReadFiele(SnowFile f)
        {
            Color c = f.ReadColor();
            this.color = c;

            this.Layer = f.ReadString();
        }
        public virtual bool ReceiveInput(string txt,object data)
        {
            return false;
        }
        public virtual bool DoubleClickEdit()
        {
            return false;
        }
        public virtual void Transform(Matrax3d m)
        {

        }
        public virtual bool Explode(List<Entity> es)
        {
            return false;
        }
        public virtual bool isMorbid()
        {
            return false;
        }
        #endregion
        public Entity Copy()
        {
            // Copy writes the entity to a fresh SnowFile, builds the same runtime type through its
            // parameterless constructor (non-public is allowed), rewinds to 0 and reads the data
            // back. Only written state carries over. The copy has no document, is unselected, and
            // gets Visible from the field initialiser.
            SnowFile ss = null;
            Entity ety = null;
            ss = new SnowFile();
            this.WriteFiele(ss);
            ety = (Entity)Activator.CreateInstance(this.GetType(), true);
            ss.Position = 0;
            ety.ReadFiele(ss);
            ety.isSelected = false;
            ss.Close(); if (ss is IDisposable) { ((IDisposable)ss).Dispose(); }
            return ety;
        }
        #region umg公共属性
        [CategoryAttribute("图形"), DisplayName("颜色"),EntityAttribute(Matching = true)]
        public Color mColor
        {
            get
            {
                return this.color;
            }
            set { this.color = value; }
        }
        [TypeConverter(typeof(WuliliangConverter))]
        [CategoryAttribute("图形"), DisplayName("图层"),EntityAttribute(Matching = true)]
        public string LayerString
        {
            get
            {
                return this.Layer;
            }
            set
            {
                // Both null and "0" are stored as "", and other names are trimmed, so " A "
                // becomes "A".
                if (value == null || value == "0")
                {
                    this.Layer = "";
                }
                else
                {
                    this.Layer = value.Trim();
                }
            }
        }
        #endregion
        #region 动态访问
        public object LateGet(string memberName)
        {
            // The member is resolved by name at run time; null arguments mean a plain property or
            // field read.
            return NewLateBinding.LateGet(this, null, memberName, null, null, null, null);
        }
        public object LateGet(string memberName, object[] arguments)
        {

            return NewLateBinding.LateGet(this, null, memberName, arguments, null, null, null);
        }
        public void LateSet(string memberName, object val)
        {
            object[] arguments;
            object[] parinfo;
            arguments = new Object[1];
            arguments[0] = val;
            // The single value is wrapped in a one-element array, which a property set receives as
            // the value to assign.
            parinfo = arguments;
            NewLateBinding.LateSet(this, null, memberName, parinfo, null, null);
        }
        public void LateSet(string memberName, object[] arguments)
        {
            NewLateBinding.LateSet(this, null, memberName, arguments, null, null);
        }
        #endregion
    }
}
