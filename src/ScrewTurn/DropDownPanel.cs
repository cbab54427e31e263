/*
 * Paints its own header strip and toggles between full height and header height on a left click in
 * the header. The full height lives in expandedHeight: SetBoundsCore records heights set from
 * outside, while the panel's own resizes go through SetHeight, whose busy flag makes SetBoundsCore
 * leave that record alone. With ManageControls on, registered controls shift by the change in
 * height. Hovering the header sets a hot state, which HotTrackStyle and HeaderIconOver use to
 * restyle the header.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ScrewTurn {
	public class DropDownPanelEventArgs : EventArgs {
		public DropDownPanelEventArgs(bool expanded) {
			PanelExpanded = expanded;
		}

		public bool PanelExpanded { get; private set; }
	}

	/// <summary>A panel with a clickable header bar that collapses it to the header and expands it back.</summary>
	public class DropDownPanel : Panel {
		public delegate void DropDownPanelEventHandler(object sender, DropDownPanelEventArgs e);

		/// <summary>Raised after each change of Expanded.</summary>
		public event DropDownPanelEventHandler StatusChanged;

		List<Control> managed = new List<Control>();
		/// <summary>
		/// hot is true while the pointer is over the header; busy is true only inside SetHeight.
		/// </summary>
		bool expanded = true, hot, busy;
		int headerHeight = 20, expandedHeight;
		string headerText = "";
		Font headerFont;
		Image iconNormal, iconOver;

		public DropDownPanel() {
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			expandedHeight = Height;
		}

		public int AutoCollapseDelay { get; set; } = -1;
		public bool EnableHeaderMenu { get; set; }
		public AnimationSpeed ExpandAnimationSpeed { get; set; } = AnimationSpeed.Medium;
		public Point HomeLocation { get; set; }
		public HotTrackStyle HotTrackStyle { get; set; } = HotTrackStyle.Both;
		public bool Moveable { get; set; }
		public bool RoundedCorners { get; set; }

		/// <summary>Whether AddManagedControl's controls follow the panel's change of height.</summary>
		public bool ManageControls { get; set; }

		public bool Expanded {
			get { return expanded; }
			set {
				if(value == expanded) return;
				int old = Height;
				expanded = value;
				SetHeight(value ? expandedHeight : headerHeight);
				if(ManageControls) {
					// The shift is the change in height: with a full height of 200 and a 20-pixel
					// header, collapsing moves each managed control by -180 and expanding moves it
					// by +180.
					foreach(Control c in managed) c.Top += Height - old;
				}
				Invalidate();
				StatusChanged?.Invoke(this, new DropDownPanelEventArgs(value));
			}
		}

		public int HeaderHeight {
			get { return headerHeight; }
			set {
				// Negative values become 0, and only a collapsed panel is resized at once.
				headerHeight = Math.Max(0, value);
				if(!expanded) SetHeight(headerHeight);
				Invalidate();
			}
		}

		public string HeaderText {
			get { return headerText; }
			set { headerText = value ?? ""; Invalidate(); }
		}

		public Font HeaderFont {
			get { return headerFont ?? Font; }
			set { headerFont = value; Invalidate(); }
		}

		public Image HeaderIconNormal {
			get { return iconNormal; }
			set { iconNormal = value; Invalidate(); }
		}

		public Image HeaderIconOver {
			get { return iconOver; }
			set { iconOver = value; Invalidate(); }
		}

		Rectangle HeaderRectangle {
			get { return new Rectangle(0, 0, ClientSize.Width, headerHeight); }
		}

		/// <summary>Adds a control that is moved up or down by the height the panel loses or gains.</summary>
		public void AddManagedControl(Control c) {
			if(c != null && !managed.Contains(c)) managed.Add(c);
		}

		void SetHeight(int h) {
			busy = true;
			// The finally clears busy even if the resize throws, so later outside resizes are
			// still recorded.
			try { Height = h; }
			finally { busy = false; }
		}

		/// <summary>
		/// This handles resizes not made by SetHeight. When expanded, the new height becomes the
		/// full height. When collapsed, a requested height is kept for the next expand while the
		/// panel stays at header height: setting 300 on a collapsed panel with a 20-pixel header
		/// keeps it at 20 until it is expanded.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			if(!busy) {
				if(expanded) expandedHeight = height;
				else {
					if((specified & BoundsSpecified.Height) != 0) expandedHeight = height;
					height = headerHeight;
				}
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Rectangle r = HeaderRectangle;
			// A gradient brush cannot be built on an empty rectangle, so a zero-sized header
			// paints nothing.
			if(r.Width <= 0 || r.Height <= 0) return;
			bool fill = hot && (HotTrackStyle == HotTrackStyle.Both || HotTrackStyle == HotTrackStyle.FillingOnly);
			bool lines = hot && (HotTrackStyle == HotTrackStyle.Both || HotTrackStyle == HotTrackStyle.LinesOnly);
			Graphics g = e.Graphics;
			using(Brush b = new LinearGradientBrush(r, SystemColors.ControlLightLight, fill ? SystemColors.GradientActiveCaption : SystemColors.ControlDark, LinearGradientMode.Vertical))
				g.FillRectangle(b, r);
			using(Pen p = new Pen(lines ? SystemColors.Highlight : SystemColors.ControlDarkDark)) {
				if(lines) g.DrawRectangle(p, 0, 0, r.Width - 1, r.Height - 1);
				else g.DrawLine(p, 0, r.Bottom - 1, r.Right, r.Bottom - 1);
			}
			int x = 4;
			// The hover icon is used only while hot and set; otherwise the normal icon is used,
			// which may be null.
			Image icon = hot && iconOver != null ? iconOver : iconNormal;
			if(icon != null) {
				g.DrawImage(icon, x, (r.Height - icon.Height) / 2, icon.Width, icon.Height);
				x += icon.Width + 4;
			}
			// Arrow at the right: up when expanded (click collapses), down when collapsed.
			int cx = r.Right - 10, cy = r.Height / 2;
			Point[] arrow = expanded
				? new Point[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }
				: new Point[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) };
			using(Brush b = new SolidBrush(ForeColor))
				g.FillPolygon(b, arrow);
			// The text runs from x to 6 pixels left of the arrow's centre, so a 200-wide header
			// without an icon gives 4 to 184, and longer text ends in an ellipsis.
			TextRenderer.DrawText(g, headerText, HeaderFont, new Rectangle(x, 0, cx - 6 - x, r.Height), ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			SetHot(HeaderRectangle.Contains(e.Location));
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			SetHot(false);
		}

		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);
			// Only a left click inside the header toggles the panel.
			if(e.Button == MouseButtons.Left && HeaderRectangle.Contains(e.Location)) Expanded = !expanded;
		}

		void SetHot(bool value) {
			if(value == hot) return;
			hot = value;
			Invalidate(HeaderRectangle);
		}
	}
}
