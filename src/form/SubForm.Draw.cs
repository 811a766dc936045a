using bririlin.unity.ui;
using main;

namespace form {
    public partial class SubForm : MyFormBase {

        /// <summary>AppData（SubForm.DrawFacilities.cs で使う名前）</summary>
        private AppData App {
            get { return apdat_; }
        }

        public override void Draw(Graphics g) {
            base.Draw(g);
            if (IsMenu() && menus_ != null) {
                UpdateMenuLayout();
            }
            // メニューは x_, y_ の位置に出す
            int ox = g.GetOriginX();
            int oy = g.GetOriginY();
            g.SetOrigin(x_, y_);
            try {
                _draw(g);
            }
            finally {
                g.SetOrigin(ox, oy);
            }
        }
    }
}
