using System.Collections.Generic;

namespace TordeNo.Gui
{
	/// <summary>
	/// A menu element's centre (x, y) and its size (rx, ry).
	/// </summary>
	class MenuCoords
	{
		public int x, y, rx, ry;
	}

	class ObjectMenu2
	{
		public MenuCoords c = new MenuCoords();
	}

	class MenuContainer
	{
		public List<ObjectMenu2> mElements = new List<ObjectMenu2>();
	}

	/// <summary>
	/// A button whose action runs on a menu element; by default hovering runs the action too.
	/// </summary>
	class FunctionMenuButton
	{
		public MenuContainer container = new MenuContainer();

		public virtual bool shouldButtonExecuteOnCursorOverMenuElement
		{
			get { return true; }
		}

		public virtual void executeCursorMovedOverMenuElement(int nMe, int x, int y)
		{
		}

		public virtual void executeMenuCursorActionOnMenuElement(ObjectMenu2 current, int cursorX, int cursorY, bool onlyHover)
		{
		}

		public ObjectMenu2 getObjectMenu(int n)
		{
			if (n < 0 || n >= container.mElements.Count)
				return null;
			return container.mElements[n];
		}
	}

	class AdiFunctionMenuButton : FunctionMenuButton
	{
	}
}
