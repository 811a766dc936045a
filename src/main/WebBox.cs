/*
 * Wraps the static native web-view plugin as an instance. Create returns null when the plugin
 * cannot be created. SetViewRect maps game coordinates to screen pixels using the GameView offset
 * and its percent scale.
 */
using bririlin.unity.ui;
using native;
using surface;

namespace main
{
	public class WebBox
	{
		public WebBox()
		{
			WebBoxPlugin.Create();
		}
		
		public static WebBox Create()
		{
			bool result = WebBoxPlugin.Create();
			if(!result) return null;
			return new WebBox();
		}
		
		public void SetViewRect(int x, int y, int width, int height)
		{
			SetViewRect(null, x, y, width, height);
		}
		
		public void SetViewRect(Graphics g, int x, int y, int width, int height)
		{
			// Adding the origin makes the coordinates relative to the graphics context's current
			// translation.
			if(g != null)
			{
				x += g.GetOriginX();
				y += g.GetOriginY();
			}
			var gv = GameView.GetInstance();
			// With a scale of 150, x of 10 and a view X of 20, this gives 20+(int)15.01=35. The
			// 0.01 keeps float error from rounding down.
			x = gv.GetX() + (int)(x*gv.GetScaleRatio()/100f+0.01f);
			y = gv.GetY() + (int)(y*gv.GetScaleRatio()/100f+0.01f);
			width  = (int)(width *gv.GetScaleRatio()/100f+0.01f);
			height = (int)(height*gv.GetScaleRatio()/100f+0.01f);
			WebBoxPlugin.SetViewRect(x, y, width, height);
		}
		
		public void LoadUrl(string url)
		{
			WebBoxPlugin.LoadUrl(url);
		}
		
		public void Dispose()
		{
			WebBoxPlugin.Dispose();
		}
		
		public bool Visible()
		{
			return WebBoxPlugin.Visible();
		}
		
		public void SetVisible(bool visible)
		{
			WebBoxPlugin.SetVisible(visible);
		}
	}
}
