/*
 * Draws the body of a sub-window in one of five layouts chosen by type_: a paged, scrolled
 * building list, an upkeep breakdown, a sort menu, an animal's details or a traveler's details.
 * Each branch except the menu calls DrawWindow, which returns a rectangle array t indexed by the
 * WNDRET_BOX_* constants, then places a header, up to seven rows and a footer relative to it.
 * Scroll and selection state comes from scrollValue_, select_ and page_, and row data from ary1_,
 * list1_ or human_. A short DrawCharaList overload forwards to a longer one.
 */
using System;

using java.lang;
using java.util;

using data;
using game;

//using App=apdat_;
using bririlin;
using bririlin.unity.ui;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		// --------
		private void _draw4(Graphics g)
		{
			if(type_==TYPE_FACILITY_LIST) {
				string title="";
				// A non-null chipModel_ means the list is limited to one model, so its name
				// becomes the title.
				if(chipModel_!=null) {
					title=chipModel_.name_;
				} else {
					title=LT("全ての施設");
				}
				int flag=WNDFLAG_BOX|WNDFLAG_LEFT_ARW|WNDFLAG_RIGHT_ARW;
				// The window is given two pages: page 0 shows the goods and spec columns, and page
				// 1 shows the usage and profit columns.
				int[] t=DrawWindow(g,218,186,LT("",title),8,24,21,flag,page_,2);
				int x=t[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(t[WNDRET_BOX_TOP]);
				// Seven rows are visible at once out of ary1_.Size() entries.
				DrawScroll(g,t,ary1_.Size(),7,0,131072);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				if(page_==0) {
					g.DrawString("名前",t[WNDRET_BOX_LEFT]+10,y);
					// The goods header appears only for the unfiltered list or for a model of type
					// 3, matching the per-row type 3 check below.
					if(chipModel_==null||chipModel_.type_==3) {
						g.DrawString(
							"商品",
							t[WNDRET_BOX_RIGHT]-124,
							y
						);
					}
					if(chipModel_!=null) {
						int specId=chipModel_.GetSpec(0);
						// A spec id of -1 leaves the right-hand header empty; otherwise it indexes
						// SPECEFFNAMES_LONG.
						if(specId!=-1) {
							g.DrawString(
								global::data.ChipModel.SPECEFFNAMES_LONG[specId],
								t[WNDRET_BOX_RIGHT]-10,
								y,
								4
							);
						}
					}
				} else {
					g.DrawString("名前",t[WNDRET_BOX_LEFT]+10,y);
					g.DrawString("年間利用",t[WNDRET_BOX_RIGHT]-90,y,4);
					g.DrawString("先月利益",t[WNDRET_BOX_RIGHT]-10,y,4);
				}
				// Rows start 7 pixels below the box top and step 16 pixels, so seven rows take 112
				// pixels.
				y=t[WNDRET_BOX_TOP]+7;
				for(int i=0;i<7;i++) {
					int num=scrollValue_+i;
					// Slots past the end stay blank: with 10 entries and scrollValue_ 5, rows 5 to
					// 9 draw and two slots are empty.
					if(num>=ary1_.Size()) {continue;}
					Building building=(Building)ary1_.ElementAt(num);
					string name=building.name_;
					// The 14-pixel highlight starts at y-1, so it stays inside the 16-pixel row
					// pitch.
					if(select_==num) {
						g.SetColor(apdat_.COLOR_SELECT_BG);
						g.FillRect(x-1,y-1,t[WNDRET_BOX_RIGHT]-10-x+1,14);
					}
					int rx=x;
					// The touch id is the same base value given to DrawScroll, OR'd with the
					// absolute row index: scrollValue_ 4 and i 3 give 131072|7.
					GameView.AddTouch(
						g,11,
						rx-1,y-1,t[WNDRET_BOX_RIGHT]-10-rx+2,14,
						131072|num
					);
					g.SetColor(Graphics.GetColorOfRGB(30,30,30));
					g.DrawString(LF("10,,+1"),name,x,y);
					if(page_==0) {
						g.SetColor(30,30,30);
						if(building.model_.type_==3) {
							// A saleItem_ of -1 shows dashes; otherwise the item icon goes in the
							// column and its name 20 pixels to the right.
							if(building.saleItem_==-1) {
								g.DrawString(LF("10,,+1"),"------",t[WNDRET_BOX_RIGHT]-124+20,y);
							} else {
								global::data.ItemData item=App.itemData_[building.saleItem_];
								App.resCom_.DrawSeb(g,t[WNDRET_BOX_RIGHT]-124,y-1,20,item.icon_);
								g.DrawString(LF("10,,+1"),item.name_,t[WNDRET_BOX_RIGHT]-124+20,y);
							}
						}
						// The GetSpec(1) number is drawn right-aligned for every building on page
						// 0, whatever its type.
						App.DrawNumImage(
							g,41,building.GetSpec(1),
							t[WNDRET_BOX_RIGHT]-10,y,0,
							4
						);
					} else {
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(
							LF("10,,+1"),LT("<0>人",building.GetVisitorNum()),
							t[WNDRET_BOX_RIGHT]-90,y,4
						);
						// Only the profit text turns red; the next row resets the color at the top
						// of the loop.
						if(building.lastMonthProfit_<0) {
							g.SetColor(Graphics.GetColorOfRGB(200,0,0));
						}
						g.DrawString(
							LF("10,,+1"),YEN(building.lastMonthProfit_),
							t[WNDRET_BOX_RIGHT]-10,y,4
						);
					}
					// The cursor is drawn only while this form is the topmost one.
					if(select_==num&&App.IsTopForm(this)) {
						App.resCom_.seb[11].Draw(g,x-10,y+6,App.resCom_.img,-1);
					}
					y+=16;
				}
				y=GetBoxFooterY(t[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				if(chipModel_!=null) {
					g.DrawString("タッチでその施設へ移動します",240/2,y,2);
				} else {
					// The unfiltered footer shows the selected building's model name and its map
					// coordinates, passed to LT as one tab-joined string.
					Building building=(Building)ary1_.ElementAt(select_);
					global::data.ChipModel model=building.model_;
					g.DrawString(model.name_,x,y);
					g.SetColor(Graphics.GetColorOfRGB(30,30,30));
					g.DrawString(LT("住所(<0>,<1>)",building.mapchip_.xi_+"\t"+building.mapchip_.yi_),t[WNDRET_BOX_RIGHT]-10,y,4);
				}
			} else if(type_==TYPE_UPKEEP) {
				int flag=WNDFLAG_BOX;
				int[] t=DrawWindow(g,218,186,"維持費の詳細",8,24,21,flag);
				int x=t[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(t[WNDRET_BOX_TOP]);
				// Each upkeep entry is an int[]: [0] is 0 for a building and anything else for a
				// character, [1] indexes chipModels_ or characters_, [2] is the building column
				// and [3] is the cost.
				DrawScroll(g,t,ary1_.Size(),7,0,-1);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				g.DrawString("名前",t[WNDRET_BOX_LEFT]+10,y,17);
				g.DrawString("建築",t[WNDRET_BOX_RIGHT]-80,y,4);
				g.DrawString("維持費",t[WNDRET_BOX_RIGHT]-10,y,4);
				y=t[WNDRET_BOX_TOP]+7;
				for(int i=0;i<7;i++) {
					int num=scrollValue_+i;
					if(num>=ary1_.Size()) {continue;}
					int[] item=(int[])ary1_.ElementAt(num);
					if(item[0]==0) {//Building
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),apdat_.chipModels_[item[1]].name_,x,y,17);
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),""+item[2],t[WNDRET_BOX_RIGHT]-86,y,4);
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),YEN(item[3]),t[WNDRET_BOX_RIGHT]-10,y,4);
					} else {//Character
						global::data.Character chara=App.characters_[item[1]];
						App.DrawHuman(g,x+8,y+12,1,1,chara.id_);
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1",g,chara.name_,72),chara.name_,x+20,y,17);
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(LF("10,,+1"),YEN(item[3]),t[WNDRET_BOX_RIGHT]-10,y,4);
					}
					y+=16;
				}
				x=t[WNDRET_BOX_LEFT]+5;
				y=GetBoxFooterY(t[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				g.DrawString("合計",t[WNDRET_BOX_LEFT]+10,y,17);
				g.SetColor(Graphics.GetColorOfRGB(0,0,0));
				// The totals come from value1_ and value2_ and are not summed from the rows here.
				g.DrawString(""+value1_,t[WNDRET_BOX_RIGHT]-86,y,4);
				g.DrawString(YEN(value2_),t[WNDRET_BOX_RIGHT]-10,y,4);
			} else if(type_==TYPE_SORT_MENU) {
				DrawMenu(g,2);
			} else if(type_==TYPE_ANIMAL) {//動物詳細
				// page_ selects which character id in list1_ is shown, and list1_.Length is the
				// page count.
				int[] t=DrawWindow(
					g,218,154,"動物の情報",8,24,21,WNDFLAG_BOX,
					page_,list1_.Length
				);
				int x=t[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(t[WNDRET_BOX_TOP]);
				global::data.Character chara=App.characters_[list1_[page_]];
				y=GetBoxHeaderY(t[WNDRET_BOX_TOP]);
				g.SetColor(0,0,0);
				g.DrawString(chara.name_,240/2,y,2);
				y=t[WNDRET_BOX_TOP]+9+4;
				{
					int px=x,py=y;
					
					// The body sprite sits 22 pixels into the box, and the stat column starts at
					// absolute x 80.
					px=x+22;
					int bodySeb=App.GetEquipSeb(chara,26);
					App.DrawHuman(g,px,y+28,bodySeb,App.GetBodyFrame(chara,3,loopCounter_,false,0),chara.id_);
					
					px=80;py=y;
					// When Check(8) holds, the stats come from the first item with category 4
					// whose equipSpecial_ pair is 1 and this character's id, instead of from the
					// character.
					if(chara.Check(8)) {
						global::data.ItemData rideItem=null;
						for(int i=0;i<App.itemData_.Length;i++) {
							global::data.ItemData item=App.itemData_[i];
							if(
								item.category_==4&&
								item.equipSpecial_[0]==1&&
								item.equipSpecial_[1]==chara.id_
							) {
								rideItem=item;
								break;
							}
						}
						for(int i=0;i<rideItem.equipStatus_.Length;i++) {
							// Zero bonuses are skipped; positive ones get a leading plus sign and
							// negative ones are drawn red.
							if(rideItem.equipStatus_[i]==0) {continue;}
							g.SetColor(60,100,200);
							g.DrawString(global::data.Character.STATUSNAME[i],px,py);
							g.SetColor(30,30,30);
							if(rideItem.equipStatus_[i]<0) {
								g.SetColor(200,0,0);
							}
							g.DrawString(LF(",+10"),((rideItem.equipStatus_[i]>0)?"+":"")+rideItem.equipStatus_[i],px+40,py);
							py+=17;
						}
					} else {
						// Each listed status gets a gauge from 26 pixels past its label to 32
						// pixels before the box edge, and status 0 uses color offset 2.
						for(int i=0;i<global::data.Character.OFFHP_STATUS.Length;i++) {
							int sId=global::data.Character.OFFHP_STATUS[i];
							int sx=px;
							g.SetColor(60,100,200);
							g.DrawString(global::data.Character.STATUSNAME_2CHARA[sId],sx,py);
							int rx2=sx+24+2;
							int rx3=t[WNDRET_BOX_RIGHT]-10-18-4;
							int colorOffset=1;
							if(sId==0) {colorOffset=2;}
							App.DrawRankingGauge(g,rx2,py,rx3-rx2,chara.GetStatus(sId),
								global::data.Character.STATUSMAX[sId],colorOffset);
							g.SetColor(30,30,30);
							g.DrawString(chara.GetStatus(sId),t[WNDRET_BOX_RIGHT]-10,py,4);
							py+=17;
						}
					}
				}
				x=t[WNDRET_BOX_LEFT]+10;
				int w=t[WNDRET_BOX_RIGHT]-10-x;
				// y still holds the value set before the stats block, because that block only
				// moved py, so the skill box sits 40 pixels down however many stat rows were
				// drawn.
				y=y+40;
				int rx=x+17;
				// The Japanese layout is a two-row table with a white label column 17 pixels wide.
				// The other layout has one label, shifts rx by 15 more and centres the explanation
				// on the whole box.
				if(Jp()) {
					g.SetColor(App.COLOR_RULED_LINE);
					g.DrawRect2(x-1,y-3,w+2,12+6+17);
					g.DrawLine(rx,y-3,rx,y-2+12+6-2+17,1);
					g.SetColor(Graphics.GetColorOfRGB(255,255,255));
					g.FillRect(x,y-2,rx-x,12+6+17-2);
					g.SetColor(App.COLOR_RULED_LINE);
					g.DrawLine(rx,y-3+17,x+w-1,y-3+17,1);
					g.SetColor(60,100,200);
					g.DrawString(LT("技 ").Trim(),x+(rx-x)/2+1,y+1,2);
					g.DrawString(LT("能 ").Trim(),x+(rx-x)/2+1,y+17-1,2);
					g.SetColor(30,30,30);
					// A skill_ of -1 shows a dash instead of an icon, name and explanation.
					if(chara.skill_==-1) {
						g.DrawString("-",rx+(x+w-rx)/2+1,y,2);
					} else {
						global::data.SkillData ss=chara.GetSkill();
						App.resCom_.DrawSeb(g,rx+2,y-1,20,ss.icon_);
						g.DrawString(ss.name_,rx+18,y);
						g.SetColor(30,30,30);
						g.DrawString2(
							LF("10,,+1"),ss.explain_,rx+2+(x+w-(rx+2))/2,y+17,
							2
						);
					}
				} else {
					g.SetColor(App.COLOR_RULED_LINE);
					g.DrawRect2(x-1,y-3,w+2,12+6+17);
					g.SetColor(App.COLOR_RULED_LINE);
					g.DrawLine(x,y-3+17,x+w-1,y-3+17,1);
					g.SetColor(60,100,200);
					g.DrawString(LT("技 ").Trim(),x+(rx-x)/2+1+5,y+1,2);
					rx+=16-1;
					g.SetColor(30,30,30);
					if(chara.skill_==-1) {
						g.DrawString("-",rx+(x+w-rx)/2+1,y,2);
					} else {
						global::data.SkillData ss=chara.GetSkill();
						App.resCom_.DrawSeb(g,rx+2,y-1,20,ss.icon_);
						g.DrawString(ss.name_,rx+20,y);
						g.SetColor(30,30,30);
						g.DrawString2(
							LF("10,,+1"),ss.explain_,x+w/2+1,y+17,
							2
						);
					}
				}
				y=GetBoxFooterY(t[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				// The footer hint follows the same Check(8) flag that chose the stat source above.
				if(chara.Check(8)) {
					g.DrawString("装備した人が騎乗出来ます",240/2,y,2);
				} else {
					g.DrawString("装備すると戦闘に参加します",240/2,y,2);
				}
			} else if(type_==TYPE_TRAVELER) {//旅人詳細
				int[] t=DrawWindow(g,208,122,"旅人の情報",8,24,21,WNDFLAG_BOX);
				int x=t[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY(t[WNDRET_BOX_TOP]);
				// The traveler's character comes from human_ rather than from a list index.
				global::data.Character chara=human_.GetCharacter();
				y=GetBoxHeaderY(t[WNDRET_BOX_TOP]);
				g.SetColor(0,0,0);
				g.DrawString(chara.name_,240/2,y,2);
				y=t[WNDRET_BOX_TOP]+9+7;
				
				{
					x=x+22;
					App.DrawHuman(g,x,y+28,5,App.GetBodyFrame(5,loopCounter_),chara.id_);
					x=80;
					g.SetColor(60,100,200);
					g.DrawString(LF("10,,+1"),"訪れる頻度",x,y);
					string unitp="";
					// appearBase_ of 120 or less gives the first label, up to 600 the second, and
					// above that the third; for example, 300 gives the second.
					if(chara.appearBase_<=120) {
						unitp="多い";
					} else if(chara.appearBase_<=600) {
						unitp="普通";
					} else {
						unitp="少ない";
					}
					g.SetColor(30,30,30);
					g.DrawString(LF("10,,+1"),unitp,t[WNDRET_BOX_RIGHT]-10,y,4);
					y+=17;
					
					int totalSpend=0;
					// The spent total adds element 2 of every int[] entry in the buy log.
					for(int i=0;i<human_.buyLog_.Size();i++) {
						int[] l=(int[])human_.buyLog_.ElementAt(i);
						totalSpend+=l[2];
					}
					g.SetColor(60,100,200);
					g.DrawString(LF("10,,+1"),"使った金額",x,y);
					g.SetColor(30,30,30);
					g.DrawString(LF("10,,+1"),YEN(totalSpend),t[WNDRET_BOX_RIGHT]-10,y,4);
				}
				y=GetBoxFooterY(t[WNDRET_BOX_BOTTOM]);
				g.SetColor(Graphics.GetColorOfRGB(60,100,200));
				g.DrawString("旅人はお店で買い物をします",240/2,y,2);
				GameView.AddTouch(2);
			}
		}
		/// <summary>
		/// Calls the six-argument overload with null as its last argument.
		/// </summary>
		private void DrawCharaList(Graphics g,int[] wnd,int pageId,int[] list,int showMax)
		{
			DrawCharaList(g,wnd,pageId,list,showMax,null);
		}
	}
}
