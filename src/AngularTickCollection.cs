using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Manages a collection of AngularTick sets for display on a scale control.
	/// </summary>
	public class AngularTickCollection : BaseCollection
	{
		internal IScale ParentScale;
		private float _width;
		private float _innerRadius;
		private float _outerRadius;
		private float _labelRadius;

		/// <summary>
		/// Constructor for AngularTickCollection with the scale's default tick dimensions.
		/// </summary>
		/// <param name="basecontrol">The owner control.</param>
		/// <param name="ParentScale">The owner IScale.</param>
		/// <param name="width">The default tick width.</param>
		/// <param name="innerradius">The default inner radius.</param>
		/// <param name="outerradius">The default outer radius.</param>
		/// <param name="labelradius">The default label radius.</param>
		public AngularTickCollection(object basecontrol,IScale ParentScale,float width,float innerradius,float outerradius,float labelradius) : base((IBaseControl)basecontrol,ParentScale)
		{
			// The defaults are passed on to every AngularTick added here.
			this.ParentScale = ParentScale;
			_name = "AngularTicks";
			_rootChildName = "AngularTick";
			_width = width;
			_innerRadius = innerradius;
			_outerRadius = outerradius;
			_labelRadius = labelradius;
		}

		/// <summary>
		/// Creates a new AngularTick and adds it to this collection.
		/// </summary>
		[Description("Creates a new AngularTick instance and adds it to the AngularTickCollection.")]
		public AngularTick Create()
		{
			AngularTick result = new AngularTick();
			Add(result);
			return result;
		}

		/// <summary>
		/// Gets the AngularTick with the corresponding name, position or reference.
		/// </summary>
		[Description("Gets an existing AngularTick object in the AngularTickCollection.")]
		public AngularTick this[object Index]
		{
			get
			{
				return (AngularTick)((IBaseCollection)this).Find(Index);
			}
		}

		/// <summary>
		/// Adds an existing AngularTick object to this collection.
		/// </summary>
		/// <param name="tick">The AngularTick to add.</param>
		[Description("Adds an existing AngularTick object to the collection.")]
		public int Add(AngularTick tick)
		{
			((IBaseCollectionObject)tick).Initialize(_control,this);
			// Only the dimensions the tick still has unset take this collection's defaults.
			tick.Setup(_width,_innerRadius,_outerRadius,_labelRadius);
			int result = _list.Add(tick);
			if(_control != null)
			{
				if(((Control)_control).Container != null)
				{
					((Control)_control).Container.Add(tick);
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
			// The transform is restored after each tick set, so every set starts from the same
			// frame.
			Matrix mx = g.Transform;
			foreach(IBaseObject item in _list)
			{
				item.OnPaint(g);
				g.Transform = mx;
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
			return pasteobject is AngularTick;
		}

		/// <summary>
		/// Add implementation.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		protected override int Add(object o)
		{
			return Add((AngularTick)o);
		}
	}
}
