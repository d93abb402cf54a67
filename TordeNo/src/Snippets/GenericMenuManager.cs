/*
 * Keeps a fixed stack of up to 16 menus, of which only the top one is updated and drawn;
 * currentMenu is the count, so the top sits at currentMenu - 1. Adding beyond 16 is ignored
 * without initializing the menu. back pops, fires evtGoBackMenu, then tells the newly exposed menu
 * that it regained focus.
 */
namespace Snippets
{
    class GenericMenuManager
    {
        public delegate void GoBackMenu();

        GenericMenu[] menuStack = new GenericMenu[MaxStackedMenus];
        int currentMenu = 0;

        public GoBackMenu evtGoBackMenu = null;

        const int MaxStackedMenus = 16;

        public void clear()
        {
            // Only resets the count; earlier entries stay in the array until overwritten.
            currentMenu = 0;
        }

        public void addMenu(GenericMenu menu)
        {
            if (currentMenu >= GenericMenuManager.MaxStackedMenus) return;

            menuStack[currentMenu++] = menu;
            menu.Initialize();
        }

        public void replaceMenu(GenericMenu menu)
        {
            // Overwrites the top slot instead of pushing, so the depth stays the same.
            currentMenu--;
            menuStack[currentMenu++] = menu;
            menu.Initialize();
        }

        public void back()
        {
            if (currentMenu > 0){
                currentMenu --;

                if (evtGoBackMenu != null) evtGoBackMenu();

                if (currentMenu > 0) menuStack[currentMenu - 1].gotFocusFromBack();
            }
        }

        public GenericMenu getCurrentMenu()
        {
            if (currentMenu <= 0)
                return null;
            return menuStack[currentMenu - 1];
        }

        public void Update(TordeNoTime gameTime)
        {
            if (currentMenu > 0)
                menuStack[currentMenu - 1].Update(gameTime);
        }

        public void Draw(TordeNoTime gameTime)
        {
            if (currentMenu > 0)
                menuStack[currentMenu - 1].Draw(gameTime);
        }
    }
}
