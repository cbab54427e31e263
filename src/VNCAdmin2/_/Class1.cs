/*
 * Declares a delegate type that takes one key code and returns nothing.
 */
namespace VNCAdmin2._ {

	public delegate void EnterNoDing(System.Windows.Forms.Keys keyCode);
}
