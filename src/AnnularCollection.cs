using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Manages a collection of Annular objects for display on a ScaleControl.
	/// </summary>
	public class AnnularCollection : BaseCollection
	{
		internal IScale Scale;
		private float _innerRadius;
		private float _outerRadius;

		/// <summary>
		/// Basic constructor for AnnularCollection.
		/// </summary>
		/// <param name="basecontrol">The owner ScaleControl.</param>
		/// <param name="ParentScale">The owner IScale.</param>
		public AnnularCollection(object basecontrol, IScale ParentScale) :base((IBaseControl)basecontrol,ParentScale)
		{
			// Both constructors also record the default radii passed on to every Annular added
			// here; the basic constructor uses 0.5 and 0.6.
			Scale = ParentScale;
			_name = "Annulars";
			_rootChildName = "Annular";
			_innerRadius = 0.5f;
			_outerRadius = 0.6f;
		}

		/// <summary>
		/// Constructor for AnnularCollection allowing initial inner and outer radius to be specified.
		/// </summary>
		/// <param name="basecontrol">The owner ScaleControl.</param>
		/// <param name="ParentScale">The owner IScale.</param>
		/// <param name="innerradius">The innerradius.</param>
		/// <param name="outerradius">The outerradius.</param>
		public AnnularCollection(object basecontrol,IScale ParentScale,float innerradius,float outerradius) : base((IBaseControl)basecontrol,ParentScale)
		{
			Scale = ParentScale;
			_name = "Annulars";
			_rootChildName = "Annular";
			_innerRadius = innerradius;
			_outerRadius = outerradius;
		}

		/// <summary>
		/// Creates a new Annular and adds it to this collection.
		/// </summary>
		[Description("Creates a new Annular instance and adds it to the AnnularCollection.")]
		public Annular Create()
		{
			Annular result = new Annular();
			Add(result);
			return result;
		}

		/// <summary>
		/// Gets the Annular with the corisponding name.
		/// </summary>
		[Description("Gets an existing Annular object in the AnnularCollection.")]
		public Annular this[object Index]
		{
			get
			{
				return (Annular)((IBaseCollection)this).Find(Index);
			}
		}

		/// <summary>
		/// Adds an existing Annular object to this collection.
		/// </summary>
		/// <param name="annular">The Annular to add.</param>
		[Description("Adds and existing Annular object to the collection.")]
		public int Add(Annular annular)
		{
			((IBaseCollectionObject)annular).Initialize(_control,this);
			// Each added Annular takes this collection's radii for any radius it has not set.
			annular.SetRadii(_innerRadius,_outerRadius);
			int result = _list.Add(annular);
			if(_control != null)
			{
				// Registering with the control's container lets the designer see the new band;
				// this is skipped when the control has no container.
				if(((Control)_control).Container != null)
				{
					((Control)_control).Container.Add(annular);
				}
				_control.StaticUpdate();
				_control.SetDirty(true);
			}

			return result;
		}

		/// <summary>
		/// Internal render method.
		/// </summary>
		/// <param name="g"></param>
		protected override void OnPaint(Graphics g)
		{
			foreach(IBaseObject item in _list)
			{
				item.OnPaint(g);
			}
		}

		/// <summary>
		/// Create method override.
		/// </summary>
		/// <returns></returns>
		protected override IBaseObject CreateObject()
		{
			return Create();
		}

		/// <summary>
		/// CanPaste implementation.
		/// </summary>
		/// <param name="pasteobject"></param>
		/// <returns></returns>
		protected override bool CanPaste(object pasteobject)
		{
			if(pasteobject is Annular)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add implementation.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		protected override int Add(object o)
		{
			// Throws InvalidCastException for a non-Annular; CanPaste is what screens pasted
			// objects.
			return Add((Annular)o);
		}
	}
}
