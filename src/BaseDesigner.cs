/*
 * Designer for controls that implement IBaseControl. It adds an "Advanced Configuration" verb that
 * opens UIConfigDialog, and it forwards the control's dirty notifications to the designer as
 * component changes. It gives image-using controls one ImageCollection shared across the design
 * surface, and it hides several inherited properties. Initialize registers the dirty handler, and
 * Dispose removes it again.
 */
using System;
using System.ComponentModel.Design;


namespace GALDALOR.Instruments.Common
{
	public class BaseDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		public override DesignerVerbCollection	Verbs
		{
			get
			{
				DesignerVerbCollection verbCollection = new DesignerVerbCollection();
				verbCollection.Add(new DesignerVerb("Advanced Configuration",new EventHandler(Verb_AdvancedConfiguration)));
				return verbCollection;
			}
		}
		private void Verb_AdvancedConfiguration(object sender, EventArgs e)
		{
			UIConfigDialog frm = new UIConfigDialog(this);
			// The cast throws InvalidCastException if the designed control does not implement
			// IBaseControl.
			IBaseControl ctrl = (IBaseControl)this.Control;
			frm.Control = ctrl;
			// The control fills in the dialog before it is shown modally, and the dialog is
			// disposed once it closes.
			ctrl.ConfigureDialog(frm);
			frm.ShowDialog();
			frm.Dispose();
		}

		internal void DirtyPropertyChanged(object sender, EventArgs evnt)
		{
			try
			{
				// Passing null for the member and both values reports a general change to the
				// whole component, so the designer marks the design as modified. An exception from
				// this is shown in a message box and does not reach the control.
				this.RaiseComponentChanged(null,null,null);
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString());
			}
			
		}

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize (component);
			#region Setup Dirty Objects
			if (this.Control is IBaseControl)
			{
				((IBaseControl)this.Control).AddDirtyHandler(new EventHandler(DirtyPropertyChanged));
			}
			#endregion
			#region Create/Get Shared Image Collection
			if (this.Control is IUsesImages)
			{
			
				System.ComponentModel.Design.IDesignerHost host = (System.ComponentModel.Design.IDesignerHost)this.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
				// Nothing is looked up or created while the host is still loading.
				if( host != null && ! host.Loading )
				{
					ImageCollection ic = null;
					// The first ImageCollection in the container is reused, so every image-using
					// control on the surface shares it.
					foreach (System.ComponentModel.IComponent comp in host.Container.Components)
					{
						if (comp is	ImageCollection)
						{
							ic = (ImageCollection)comp;
							break;
						}
					}
					if (ic == null)
					{
						ic = new ImageCollection();
						((IBaseControl)ic).AddDirtyHandler(new EventHandler(DirtyPropertyChanged));
						// The new collection gets the same dirty handler as the controls, so
						// editing it also marks the design as changed.
						host.Container.Add(ic,"ImageCollection1");
					}
					((IUsesImages)this.Control).Images = ic;
				}
			}
			#endregion
		}

		/// <summary>
		/// Free Up Events
		/// </summary>
		/// <param name="dispose"></param>
		protected override void Dispose(bool dispose)
		{
			#region Remove Dirty Handlers
			// A new delegate for the same method and instance compares equal, so it removes the
			// handler that Initialize added.
			if (this.Control is IBaseControl)
			{
				((IBaseControl)this.Control).RemoveDirtyHandler(new EventHandler(DirtyPropertyChanged));
			}
			#endregion
			base.Dispose (dispose);
		}

		/// <summary>
		/// Prevent certain properties from showing up in the save file
		/// </summary>
		/// <param name="Properties"></param>
		protected override void PostFilterProperties(System.Collections.IDictionary Properties)
		{
			base.PostFilterProperties(Properties);
			// These are removed from the designer's property set after the base filtering has run.
			String[] removeProperties = {"Font","ForeColor","RightToLeft","Text","BackgroundImage"};
			foreach(String p in removeProperties)
			{
				Properties.Remove(p);
			}
		}
	}
}
