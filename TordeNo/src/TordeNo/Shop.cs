/*
 * Runs the in-game shop as a state machine held in g.shopStatus. updateShop moves it from
 * Starting, through a growing counter in EnteringMain, to Main. There a tap on an item or on exit,
 * or in replay a recorded purchase, closes the shop by resetting to Starting and clearing
 * g.shopMode. renderShop draws the panel, items, prices and buttons while in Main. The button ids
 * it places, "item" plus the list index, are what updateShopMenu parses, and each purchase takes
 * getPriceItem's price from g.money.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TordeNo.Gui;
using TordeNo.Menu;
using Snippets;

namespace TordeNo
{
    static class Shop 
    {
        const int SHOP_WINDOW_HEIGHT = 100;

        static int shopSubStatus = 0;
        static int startTimeInsideShop;

        static int getPriceItem(int objectType)
        {
            // Every object type costs 3.
            return( 3 );
        }
       
        static public void updateShopMenu(String option)
        {   
            switch(option)
            {
                case "exit":
                    g.shopStatus   = (int)StatusShop.Starting;
                    g.shopMode     = false;
                    return;
            }

            if (option.StartsWith("item"))
            {
                // The text after the four letters of "item" is the index into g.shopObjectList, so
                // "item3" gives 3, matching the ids placed in renderShop.
                string itemNumber = option.Substring(4);
                int itemId = cpp.atoi(itemNumber);

               //Sprawdzamy czy graczowi starczy asygnatury......
                if (getPriceItem((int)g.shopObjectList[itemId].objType) <= g.money)
                {
                   // This is reached only when g.money covers the price; otherwise the quack sound
                   // plays and the shop stays open.
                   giveShopObjectToPlayer(itemId);
                }else Sound.playSfx(g.sfx.soundQuack);
             }
        }

        private static void giveShopObjectToPlayer(int item)
        {
            // The object moves to g.krusty.maleta and is removed from the list by reference. The
            // price is taken from that same object, and the shop then closes by resetting to
            // Starting.
            g.krusty.maleta = g.shopObjectList[item];
            g.shopObjectList.Remove(g.krusty.maleta);
            
            // Restem ceny objeccie od pieniażków gracza
            g.money -= getPriceItem((int)g.krusty.maleta.objType);
            Sound.playSfx(g.sfx.coin);
            g.shopStatus = (int)StatusShop.Starting;
            g.shopMode   = false;    
            
        }

        public static void updateShop()
        {
            g.showMoneyTimeRemaining = 1;

            switch (g.shopStatus)
            {
                case (int)StatusShop.Starting:
                {
                  g.shopStatus     = (int)StatusShop.EnteringMain;
                  shopSubStatus    = 0;
                  // Replay purchases wait 2000 ms counted from this moment.
                  startTimeInsideShop = g.tordeNoTime.totalMilis;
                }
                break;

                case (int)StatusShop.EnteringMain:
                case (int)StatusShop.ShuttingDown: 
                { 
                    // The counter grows by 8 per update, so the status advances after 13 updates
                    // (8 × 13 = 104 > 100). g.shopStatus++ moves to the next StatusShop value.
                    shopSubStatus         += 8; 
                    if ( shopSubStatus>SHOP_WINDOW_HEIGHT )
                        g.shopStatus++;                
                }
                break;

                case (int)StatusShop.Main:
                 {
                     if (ReplayHelper.isReplayModeActive())
                     {
                         // In replay the price check is skipped, and the next recorded id is given
                         // once 2000 ms have passed since Starting. That purchase closes the shop.
                         if ((g.tordeNoTime.totalMilis - startTimeInsideShop) > 2000)
                         {
                             int itemId = ReplayHelper.getShopPurchase();
                             giveShopObjectToPlayer(itemId);
                         }
                      }
                     else
                     {
                         // Taps on the items and on the exit button drawn by renderShop.
                         string option;
                         if (MenuGenerator.RtUpdate(out option))
                             updateShopMenu(option);
                     }
                 }
                break;
            case (int)StatusShop.FinishSelection:
                    g.shopStatus     = (int)StatusShop.Starting;
                    g.shopMode       = false;                
                  break;
            }
        }


        public static void renderShop()
        {
            // Rendering in either transition state jumps straight to Main, so updateShop's counter
            // advances only between updates with no render in them.
            if (g.shopStatus == (int)StatusShop.EnteringMain || g.shopStatus == (int)StatusShop.ShuttingDown)
            {
                g.shopStatus = (int)StatusShop.Main;
            }

            if (g.shopStatus == (int)StatusShop.Main)
            {
                MenuGenerator.RtDraw();

                Snippets.RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(80, 90, g.guiWidth - 160, g.guiHeight - 180), new Color(0, 0, 0, 200));
                g.ingameFont.print( g.guiSpriteBatch, g.guiWidth/2 , 120, "TAP ITEM TO PURCHASE",PrintFlags.Centered);

                for (int i = 0; i < g.shopObjectList.Count(); i++)
                {
                    GameObject go = g.shopObjectList[i];
                    Animation2D anim = gt.getObjectsMSP();

                    int staticSprite = 0;
                    if (go.staticSprite != -1)
                        staticSprite = go.staticSprite;
                    else staticSprite = go.getSprite();

                    // Items sit in two columns 300 pixels apart and rows 80 pixels apart; index 3
                    // lands at x 480, y 270.
                    int x = 180 + ((i%2)==0 ? 0:300);
                    int y = 190 + ((i/2)*80);

                    // The 170 by 80 tap area starts 30 pixels up and to the left of the sprite
                    // position.
                    InvisibleButton.place("item" + i, g.guiSpriteBatch, x - 30, y - 30, 170, 80, false);
                    // Drawn at zoom 3 with full alpha, with the price and coin placed 60 pixels to
                    // the right.
                    g.mspMan.render(g.guiSpriteBatch, anim, staticSprite,  x, y, 0, false, 255, 3);
                    int price = getPriceItem((int)go.objType);
                    GameClass.renderMonedaAmbPreu( x+ 60, y, price );
                }

                LongOptionsButton.drawButton("exit","EXIT SHOP",g.guiSpriteBatch, g.guiWidth/2,335);             
                MenuMain.drawMenuPad(false);
            }        
        }

        public static int mainShopMode()
        {
            return( 1 );
        }
    }
}
