/*
 * Handles per-update input and state changes for a SubForm. The value of type_ selects the screen:
 * soldier upgrades, level-up results, naming, equipment, formation, sorting, facility lists and
 * several simple viewers. Most branches read keys through canvas_ and soft labels through apdat_,
 * change shared game data such as save_.ints, characters_ and itemData_, then push a child form,
 * pop this form or stay open. A child form reports back through dialog_ and result_, which the
 * parent reads on a later update. Helper methods keep select_, scrollValue_ and page_ in step with
 * a visible window, build, animate and draw a menu, and swap event resources.
 */
using System;

using java.lang;
using java.util;

using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.surface;

using kfw;
using kfw.panel;

using data;
using game;

using main;
using surface;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Returns the value of the Push or Pop that ends the screen, or true to keep the form
        /// open. Only the final fall-through path calls SetSoftlabel, so branches that return early
        /// leave the soft labels as they were. mode_, frame_ and value1_ are shared counters whose
        /// meaning depends on the branch.
        /// </summary>
        private bool _update2()
        {
            if (type_ == 33)
            {
                // Soldier data is always read from the first lord. Each entry of list1_ is a
                // soldier index used to offset into save_.ints and the LordData arrays.
                LordData lordData = apdat_.lordData_[0];
                if (mode_ == 0)
                {
                    // frame_ counts up in the idle mode too, and is reset to 0 when the animation
                    // starts.
                    frame_++;
                    if (canvas_.CheckKeyRepeat(131072))
                    {
                        // Key 131072 moves the selection back and key 524288 moves it forward.
                        // Adding list1_.Length before the modulo keeps the result non-negative, so
                        // 0 wraps to the last entry.
                        select_ = (select_ - 1 + list1_.Length) % list1_.Length;
                    }
                    else if (canvas_.CheckKeyRepeat(524288))
                    {
                        select_ = (select_ + 1 + list1_.Length) % list1_.Length;
                    }

                    if (canvas_.CheckKeyPulse(1048576))
                    {
                        // An upgrade needs the save flag at 28 + soldier index to be exactly 1 and
                        // the current maximum power to be below the lord's limit. Otherwise the
                        // key press does nothing.
                        if (apdat_.save_.ints[28 + list1_[select_]] == 1 && lordData.GetSoldierPowerMax(list1_[select_]) < lordData.GetSoldierPowerMaxLimit())
                        {
                            int cost = lordData.GetSoldierUpCost(list1_[select_]);
                            // The money check comes before SubMoney, so a failed check pushes the
                            // message dialog and charges nothing.
                            if (!apdat_.CheckMoney(cost))
                            {
                                return base.Push(MakeDialog("お金が足りません"));
                            }
                            apdat_.SubMoney(cost, 1);
                            frame_ = 0;
                            // Mode 1 is a pause of 80 updates before the stat gain is shown.
                            mode_ = 1;
                            // Clears save_.ints 42 to 45. DrawMenu reads these same four slots to
                            // decide whether menu id 0x19 shows its new marker, so the marker goes
                            // away once the screen is used.
                            for (int i = 0; i < 4; i++)
                            {
                                apdat_.save_.ints[42 + i] = 0;
                            }
                            // Event counter 171 only moves from 0 to 1. A larger value is never
                            // lowered.
                            if (apdat_.eventNum_[171] == 0)
                            {
                                apdat_.eventNum_[171] = 1;
                            }
                        }
                    }
                    else if (apdat_.IsPushSoftLabel(2))
                    {
                        // Leaving through soft label 2 clears the same four marker slots that an
                        // upgrade clears.
                        for (int i = 0; i < 4; i++)
                        {
                            apdat_.save_.ints[42 + i] = 0;
                        }
                        return base.Pop();
                    }
                    else if (apdat_.IsPushSoftLabel(15))
                    {
                        // Soft label 15 runs the event whose id is 141 plus the selected soldier
                        // index.
                        apdat_.ExecEvent(141 + list1_[select_]);
                    }
                }
                else if (mode_ == 1)
                {
                    frame_++;
                    if (frame_ >= 80)
                    {
                        mode_ = 2;
                        frame_ = 0;
                        // value1_ holds how many points are still to be added in mode 2. It starts
                        // at 20.
                        value1_ = 20;
                        apdat_.PlaySe(7);
                    }
                }
                else if (mode_ == 2)
                {
                    int index = list1_[select_];
                    frame_++;
                    // After a 30-update delay, each update adds one point to soldierAddition_
                    // until all 20 are used, so the count climbs over 20 updates.
                    if (frame_ >= 30 && value1_ > 0)
                    {
                        value1_--;
                        lordData.soldierAddition_[index]++;
                    }
                    // The upgrade count is only raised after every point is added and key 1048576
                    // is pulsed. Leaving mid-count would keep the added points without the count.
                    if (value1_ <= 0 && canvas_.CheckKeyPulse(1048576))
                    {
                        mode_ = 0;
                        frame_ = 0;
                        lordData.soldierUpCount_[index]++;
                        // In world mode the off-screen world image is rebuilt and every form
                        // redrawn, so the map shows the new soldier state.
                        if (apdat_.frmGame_.CheckWorldMode())
                        {
                            apdat_.frmGame_.ResetOffscreenWorld();
                            formMan_.DrawAllForms();
                        }
                    }
                }
            }
            else if (type_ == 34)
            {
                // Mode 0 of this screen takes no input here.
                if (mode_ == 0)
                {
                }
                else if (mode_ == 1)
                {
                    frame_++;
                    if (frame_ >= 80)
                    {
                        mode_ = 2;
                        frame_ = 0;
                        apdat_.PlaySe(7);
                    }
                }
                else if (mode_ == 2)
                {
                    frame_++;
                    // value1_ holds the phase: 0 moves points, 1 is a short pause, 2 waits for the
                    // key. Each row of qlist1_ keeps a pending amount in [1] that drains into the
                    // shown total in [0].
                    if (value1_ == 0 && frame_ >= 30)
                    {
                        bool empty = true;
                        for (int i = 0; i < qlist1_.Length; i++)
                        {
                            if (qlist1_[i][1] <= 0)
                            {
                                continue;
                            }
                            // Each step moves a fifth of what is left. For example, 23 pending
                            // moves 4, leaving 19. Small remainders go through ClampMin with 1, so
                            // the per-step move is not left at 0 by the integer division.
                            int amount = AppData.ClampMin(qlist1_[i][1] / 5, 1);
                            qlist1_[i][1] -= amount;
                            qlist1_[i][0] += amount;
                            empty = false;
                        }
                        // The level is raised once, on the first update in which no row had
                        // anything left.
                        if (empty)
                        {
                            value1_ = 1;
                            frame_ = 0;
                            chara_.level_++;
                        }
                    }
                    if (value1_ == 1)
                    {
                        // frame_ is also raised at the top of mode 2, so it goes up by two per
                        // update in this phase. The threshold of 12 is reached after six updates.
                        frame_++;
                        if (frame_ >= 12)
                        {
                            value1_ = 2;
                            frame_ = 0;
                            // Rewinds the animation of seb entry 48 to its first frame for the
                            // final phase.
                            apdat_.resCom_.seb[48].SetCurFrame(0);
                        }
                    }
                    if (value1_ == 2 && canvas_.CheckKeyPulse(1048576))
                    {
                        for (int i = 0; i < qlist1_.Length; i++)
                        {
                            // Row i of qlist1_ feeds status slot Character.MAIN_STATUS[i], adding
                            // its column [3]. The stat gain is only written to the character at
                            // this point.
                            chara_.status_[Character.MAIN_STATUS[i]] += qlist1_[i][3];
                        }
                        // The character's skill is replaced only when skillData_ was set for this
                        // result.
                        if (skillData_ != null)
                        {
                            chara_.skill_ = skillData_.id_;
                        }
                        return base.Pop();
                    }
                }
            }
            else if (type_ == 35)
            {
                // A child dialog has closed. A result of -1 leaves value1_, the chosen character's
                // index into list1_, unchanged.
                if (dialog_ != null)
                {
                    if (dialog_.result_ != -1)
                    {
                        Character oldChara = apdat_.characters_[list1_[value1_]];
                        value1_ = dialog_.result_;
                        Character newChara = apdat_.characters_[list1_[value1_]];
                        // The villager name in textAry_[2] follows the new character only while it
                        // still equals the old character's default name. A name the user typed is
                        // kept.
                        if (oldChara != newChara && textAry_[2].Equals(oldChara.name_))
                        {
                            textAry_[2] = newChara.name_;
                        }
                        dialog_ = null;
                    }
                    dialog_ = null;
                }

                // Builds the menu layout. Without characters in list1_ the rows are 0, 1 and 2
                // (close). With characters a name row (2) and a picker row (3) are inserted, and
                // close moves to 4. Index -1 is never selected, so unused rows never match.
                int menuIndex0 = 0;
                int menuIndex1 = 1;
                int menuIndex2 = 2;
                int menuIndex3 = -1;
                int menuIndex4 = -1;
                int menuMax = 3;
                if (list1_.Length > 0)
                {
                    menuIndex3 = 2;
                    menuIndex4 = 3;

                    menuIndex2 = 4;
                    menuMax = 5;
                }

                if (canvas_.CheckKeyRepeat(131072))
                {
                    select_ = (select_ - 1 + menuMax) % menuMax;
                }
                else if (canvas_.CheckKeyRepeat(524288))
                {
                    select_ = (select_ + 1 + menuMax) % menuMax;
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    if (select_ == menuIndex0 || select_ == menuIndex1 || select_ == menuIndex3)
                    {
                        // Soft labels are blanked and redrawn before the name input panel opens.
                        SetSoftLabel("", "", null, null);
                        canvas_.UpdateSoftLabel();

                        // textAry_ slot 0 is edited with a limit of 14, slot 1 also with 14, and
                        // slot 2 with 12.
                        int maxSize = 14;
                        int strIndex = 0;
                        string title = "里の名前";
                        if (select_ == menuIndex1)
                        {
                            strIndex = 1;
                            title = "家の苗字";
                        }
                        if (select_ == menuIndex3)
                        {
                            strIndex = 2;
                            title = "村人の名前";
                            maxSize = 12;
                        }

                        try
                        {
                            MainPanel panel = new MainPanel(LT(title), textAry_[strIndex], maxSize);
                            // The callback writes the entered text back only when it is not null,
                            // so cancelling keeps the old text.
                            panel.Show(canvas_, (name) =>
                            {
                                if (name != null)
                                {
                                    textAry_[strIndex] = name;
                                }
                            });
                            return true;
                        }
                        finally
                        {
                            // The finally block restores the soft labels and redraws all forms
                            // whenever this block is left, including by the return above.
                            SetSoftlabel();
                            formMan_.DrawAllForms();
                        }
                    }
                    if (select_ == menuIndex4)
                    {
                        // The picker child receives the same list and starts on the current
                        // character. Its result is read at the top of this branch on a later
                        // update.
                        dialog_ = new SubForm(SubForm.TYPE_TAKECHARA);
                        dialog_.list1_ = list1_;
                        dialog_.select_ = value1_;
                        return base.Push(dialog_);
                    }
                    if (select_ == menuIndex2)
                    {
                        return Pop(1);
                    }
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_MATERIAL)
            {
                if (canvas_.CheckKeyRepeat(131072))
                {
                    select_ = (select_ - 1 + list1_.Length) % list1_.Length;
                }
                else if (canvas_.CheckKeyRepeat(524288))
                {
                    select_ = (select_ + 1 + list1_.Length) % list1_.Length;
                }
                int id = list1_[select_];
                if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144) || canvas_.CheckKeyPulse(1048576))
                {
                    // Any of the three keys flips the save flag at 35 + material id between 0 and
                    // 1. For example 1 becomes 0, and 0 becomes 1.
                    int toggled = (apdat_.save_.ints[35 + id] + 1) % 2;
                    apdat_.save_.ints[35 + id] = toggled;
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_FORMATION)
            {
                int diff = 0;
                if (canvas_.CheckKeyRepeat(131072))
                {
                    diff = -1;
                }
                else if (canvas_.CheckKeyRepeat(524288))
                {
                    diff = 1;
                }
                if (diff != 0)
                {
                    // Entries of 1000 or more are skipped, so the cursor only stops on character
                    // indices.
                    while (true)
                    {
                        select_ = (select_ + diff + list1_.Length) % list1_.Length;
                        if (list1_[select_] < 1000)
                        {
                            break;
                        }
                    }
                    // Keeps the selection inside a window of 7 rows.
                    ScrollUpdate(list1_.Length, 7);
                    // Stepping forward onto index 1 resets the window to the top, so row 0 is in
                    // view as well.
                    if (diff == 1 && select_ == 1)
                    {
                        scrollValue_ = 0;
                    }
                }
                if (select_ < list1_.Length)
                {
                    if (list1_[select_] < 1000)
                    {
                        Character charaData = apdat_.characters_[list1_[select_]];
                        if (canvas_.CheckKeyRepeat(65536))
                        {
                            // Formation cycles through 0, 1 and 2 with keys 65536 and 262144.
                            // Adding 3 keeps the value non-negative, so 0 minus 1 becomes 2.
                            charaData.formation_ = (charaData.formation_ - 1 + 3) % 3;
                        }
                        else if (canvas_.CheckKeyRepeat(262144))
                        {
                            charaData.formation_ = (charaData.formation_ + 1 + 3) % 3;
                        }
                    }
                }
                else if (canvas_.CheckKeyPulse(1048576))
                {
                    return base.Pop();
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_EQUIP)
            {
                if (dialog_ != null)
                {
                    // Returning from a type 47 viewer moves the cursor to the item on this page
                    // that is linked to the animal the viewer ended on. The item must have
                    // category 4, equipSpecial_[0] equal to 1 and equipSpecial_[1] equal to that
                    // animal id.
                    if (dialog_.type_ == 47)
                    {
                        int animalId = dialog_.list1_[dialog_.page_];
                        for (int i = 0; i < qlist1_[page_].Length; i++)
                        {
                            ItemData animalItem = apdat_.itemData_[qlist1_[page_][i]];
                            if (animalItem.category_ == 4 && animalItem.equipSpecial_[0] == 1 && animalItem.equipSpecial_[1] == animalId)
                            {
                                select_ = i;
                                ScrollUpdate(qlist1_[page_].Length, 6);
                                break;
                            }
                        }
                    }
                    else if (dialog_.result_ == 0)
                    {
                        int itemId = qlist1_[page_][select_];
                        ItemData itemData = apdat_.itemData_[itemId];
                        itemData.buyNum_++;
                        itemData.stock_++;
                        // SubMoney runs before RaisePrice, so the old price is charged and the
                        // raised price only applies to the next purchase.
                        apdat_.SubMoney(itemData.price_, 3);
                        itemData.RaisePrice();
                        chara_.SetEquip(page_, itemData.id_);
                        return base.Pop();
                    }
                    dialog_ = null;
                }
                int prevIndex = select_;
                // qlist1_ holds one item list per equipment slot, indexed by page_. The current
                // page scrolls in a window of 6 rows.
                ScrollControl(qlist1_[page_].Length, 6);
                if (prevIndex != select_)
                {
                    // Moving the cursor clears any warning message at once.
                    text_ = null;
                }
                if (text_ != null)
                {
                    // value1_ works as a timer for the warning message, which disappears after 20
                    // updates.
                    if ((value1_ += 1) >= 20)
                    {
                        text_ = null;
                    }
                }
                prevIndex = page_;
                if (canvas_.CheckKeyRepeat(65536))
                {
                    // The side keys change the equipment slot, wrapping across all pages in
                    // qlist1_.
                    page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
                }
                else if (canvas_.CheckKeyRepeat(262144))
                {
                    page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
                }
                if (prevIndex != page_)
                {
                    // On a new page the cursor starts at the top, or at the item the character
                    // already has in that slot.
                    select_ = scrollValue_ = 0;
                    for (int i = 0; i < qlist1_[page_].Length; i++)
                    {
                        if (chara_.equip_[page_] == qlist1_[page_][i])
                        {
                            select_ = i;
                            ScrollUpdate(qlist1_[page_].Length, 6);
                            break;
                        }
                    }
                    text_ = null;
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    text_ = null;
                    value1_ = 0;
                    if (qlist1_[page_].Length == 0)
                    {
                        // An empty slot list closes the form at once.
                        return base.Pop();
                    }
                    if (qlist1_[page_].Length > 0)
                    {
                        int itemId = qlist1_[page_][select_];
                        if (itemId != -1)
                        {
                            ItemData itemData = apdat_.itemData_[itemId];
                            // Gender 0 needs CheckEquipTerm(4) and gender 1 needs
                            // CheckEquipTerm(8). A failing check sets a warning and returns before
                            // the item is equipped.
                            if (chara_.gender_ == 0 && !itemData.CheckEquipTerm(4))
                            {
                                text_ = "この装備は女性専用です";
                            }
                            if (chara_.gender_ == 1 && !itemData.CheckEquipTerm(8))
                            {
                                text_ = "この装備は男性専用です";
                            }
                            if (text_ != null)
                            {
                                return true;
                            }
                        }
                        // Choosing the item that is already equipped takes it off (-1) and leaves
                        // the form open.
                        if (chara_.equip_[page_] == itemId)
                        {
                            this.chara_.SetEquip(this.page_, -1);
                        }
                        else
                        {
                            // The entry -1, or any item with stock left, is equipped and the form
                            // closes.
                            if (itemId == -1 || apdat_.itemData_[itemId].stock_ > 0)
                            {
                                this.chara_.SetEquip(this.page_, itemId);
                                return base.Pop();
                            }
                            if (itemId != -1 && apdat_.itemData_[itemId].stock_ == 0)
                            {
                                ItemData saleItem = apdat_.itemData_[itemId];
                                // An item with no stock can be bought only when its state_ is 3,
                                // it passes Check(8), and it still has sales left or unlimited
                                // sales. These are the same conditions DrawMenu uses for the new
                                // marker of menu 0x12.
                                if (saleItem.state_ == 3 && saleItem.Check(8) && (saleItem.saleNum_ > 0 || saleItem.infinitySale_))
                                {
                                    if (!apdat_.CheckMoney(saleItem.price_))
                                    {
                                        return this.Push("お金が足りません");
                                    }
                                    // Asks a yes/no question. On a later update, a dialog_ whose
                                    // result_ is 0 triggers the purchase handled at the top of
                                    // this branch.
                                    return Push(LT("<0>を<br>購入して装備します", saleItem.name_), BUTTONSTR_HAI_IIE);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (apdat_.IsPushSoftLabel(2))
                    {
                        return base.Pop();
                    }
                    if (apdat_.IsPushSoftLabel(7))
                    {
                        // Soft label 7 opens the animal viewer for an item linked to an animal.
                        // arg1_ is 1 and arg2_ is the animal id taken from equipSpecial_[1].
                        int itemId = qlist1_[page_][select_];
                        if (itemId != -1)
                        {
                            ItemData animalData = apdat_.itemData_[itemId];
                            if (animalData.category_ == 4 && animalData.equipSpecial_[0] == 1)
                            {
                                dialog_ = new SubForm(TYPE_ANIMAL);
                                dialog_.arg1_ = 1;
                                dialog_.arg2_ = animalData.equipSpecial_[1];
                                return base.Push(dialog_);
                            }
                        }
                    }
                }
            }
            else if (type_ == TYPE_VILLAGE)
            {
                if (canvas_.CheckKeyRepeat(65536))
                {
                    this.page_ = (this.page_ - 1 + 1) % 1;
                }
                else if (canvas_.CheckKeyRepeat(262144))
                {
                    this.page_ = (this.page_ + 1 + 1) % 1;
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    // Confirming opens an upkeep screen on top of this one.
                    SubForm upkeepForm = new SubForm(TYPE_UPKEEP);
                    return base.Push(upkeepForm);
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_REPORT)
            {
                // frame_ loops from 0 to 19 and can drive a repeating animation while this screen
                // is open.
                frame_ = (frame_ + 1) % 20;
                if (canvas_.CheckKeyRepeat(65536))
                {
                    // Both side keys toggle between the two report pages 0 and 1.
                    page_ = (page_ - 1 + 2) % 2;
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    page_ = (page_ + 1) % 2;
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_FACILITY_GROUP_LIST)
            {
                if (dialog_ != null)
                {
                    // The facility list child sets result_ to 1 after a building is picked, so
                    // this group list closes too and both forms leave together.
                    if (dialog_.result_ == 1)
                    {
                        return base.Pop();
                    }
                    dialog_ = null;
                }
                frame_ = (frame_ + 1) % 20;
                ScrollControl(list1_.Length, 7);
                if (canvas_.CheckKeyPulse(1048576))
                {
                    if (list1_.Length > 0)
                    {
                        dialog_ = new SubForm(TYPE_FACILITY_LIST);
                        dialog_.chipModel_ = null;
                        // A list entry of -1 passes a null chipModel_ to the child. Any other
                        // entry passes the matching chip model.
                        if (list1_[select_] != -1)
                        {
                            dialog_.chipModel_ = apdat_.chipModels_[list1_[select_]];
                        }
                        return base.Push(dialog_);
                    }
                }
                else if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_FACILITY_LIST)
            {
                frame_ = (frame_ + 1) % 20;
                // ary1_ holds Building objects, and the selection scrolls through them in a window
                // of 7 rows.
                ScrollControl(ary1_.Size(), 7);
                if (canvas_.CheckKeyRepeat(65536))
                {
                    page_ = (page_ - 1 + 2) % 2;
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    page_ = (page_ + 1 + 2) % 2;
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    Building building = (Building)ary1_.ElementAt(select_);
                    // Starts the catch on the map chip where the chosen building stands. mapchips_
                    // is indexed by row (yi_) first, then column (xi_).
                    apdat_.frmGame_.StartCatch(apdat_.map_.mapchips_[building.mapchip_.yi_][building.mapchip_.xi_]);
                    result_ = 1;
                    return base.Pop();
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_UPKEEP)
            {
                frame_ = (frame_ + 1) % 20;
                if (canvas_.CheckKeyRepeat(131072))
                {
                    // The up and down keys move the view itself, not a cursor. scrollValue_ is
                    // clamped so that the last 7 rows can be the lowest shown.
                    scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, ary1_.Size() - 7);
                }
                else if (canvas_.CheckKeyRepeat(524288))
                {
                    scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, ary1_.Size() - 7);
                }
                else if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_SORT_MENU)
            {
                // FrameMenu returns the picked entry {menuId, state}, or null when nothing was
                // picked on this update.
                int[] menu = FrameMenu();
                if (menu != null)
                {
                    int menuId = menu[0];
                    int type = 0;
                    // Menu ids 26 to 34 select sort keys 0 to 8 in order. Any other id falls back
                    // to key 0 (level).
                    if (menuId == 26)
                    {
                        type = 0;
                    }
                    else if (menuId == 27)
                    {
                        type = 1;
                    }
                    else if (menuId == 28)
                    {
                        type = 2;
                    }
                    else if (menuId == 29)
                    {
                        type = 3;
                    }
                    else if (menuId == 30)
                    {
                        type = 4;
                    }
                    else if (menuId == 31)
                    {
                        type = 5;
                    }
                    else if (menuId == 32)
                    {
                        type = 6;
                    }
                    else if (menuId == 33)
                    {
                        type = 7;
                    }
                    else if (menuId == 34)
                    {
                        type = 8;
                    }
                    // Bubble sort: each outer pass moves the best remaining entry from the end
                    // toward position i. selectList_, when present, is swapped in the same way so
                    // it stays aligned with list1_.
                    for (int i = 0; i < list1_.Length - 1; i++)
                    {
                        for (int j = list1_.Length - 1; j > i; j--)
                        {
                            Character prevChara = apdat_.characters_[list1_[j - 1]];
                            Character nextChara = apdat_.characters_[list1_[j]];
                            int prevValue = 0;
                            int nextValue = 0;
                            if (type == 0)
                            {
                                prevValue = prevChara.level_;
                                nextValue = nextChara.level_;
                            }
                            else if (type == 1)
                            {
                                prevValue = prevChara.GetStatus(4);
                                nextValue = nextChara.GetStatus(4);
                            }
                            else if (type == 2)
                            {
                                prevValue = prevChara.GetStatus(5);
                                nextValue = nextChara.GetStatus(5);
                            }
                            else if (type == 3)
                            {
                                prevValue = prevChara.GetStatus(0);
                                nextValue = nextChara.GetStatus(0);
                            }
                            else if (type == 4)
                            {
                                prevValue = prevChara.GetStatus(1);
                                nextValue = nextChara.GetStatus(1);
                            }
                            else if (type == 5)
                            {
                                prevValue = prevChara.GetStatus(2);
                                nextValue = nextChara.GetStatus(2);
                            }
                            else if (type == 6)
                            {
                                prevValue = prevChara.GetStatus(3);
                                nextValue = nextChara.GetStatus(3);
                            }
                            else if (type == 7)
                            {
                                prevValue = prevChara.GetSoldierType();
                                nextValue = nextChara.GetSoldierType();
                            }
                            else if (type == 8)
                            {
                                SkillData prevSkill = prevChara.GetSkill();
                                SkillData nextSkill = nextChara.GetSkill();
                                // A character without a skill sorts as 1000. In descending order
                                // these characters come before all others.
                                prevValue = (prevSkill == null) ? 1000 : prevSkill.id_;
                                nextValue = (nextSkill == null) ? 1000 : nextSkill.id_;
                            }
                            // Direction flag 0 swaps when the earlier value is smaller, giving
                            // descending order. Flag 1 gives ascending order. For example, levels
                            // 3 then 7 with flag 0 are swapped to 7 then 3.
                            if (list2_[type] == 0 && prevValue < nextValue || list2_[type] == 1 && prevValue > nextValue)
                            {
                                AppData.ArrayChange(list1_, j - 1, j);
                                if (selectList_ != null)
                                {
                                    AppData.ArrayChange(selectList_, j - 1, j);
                                }
                            }
                        }
                    }
                    // Picking the same key again flips its direction, so a second press reverses
                    // the list. Every other key goes back to descending.
                    for (int i = 0; i < list2_.Length; i++)
                    {
                        if (i == type)
                        {
                            list2_[i] = (list2_[type] + 1) % 2;
                        }
                        else
                        {
                            list2_[i] = 0;
                        }
                    }
                    formMan_.DrawAllForms();
                }
                else if (canvas_.CheckKeyPulse(65536) || canvas_.CheckKeyPulse(262144))
                {
                    return base.Pop();
                }
            }
            else if (type_ == 47)
            {
                if (canvas_.CheckKeyRepeat(65536))
                {
                    // page_ cycles through the entries of list1_. A parent equipment screen reads
                    // list1_[page_] after this form closes.
                    this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
                }
                else if (canvas_.CheckKeyRepeat(262144))
                {
                    this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    return base.Pop();
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            else if (type_ == TYPE_TRAVELER)
            {
                if (canvas_.CheckKeyPulse(1048576))
                {
                    return base.Pop();
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    return base.Pop();
                }
            }
            // Only reached when no branch returned early. The soft labels are refreshed and the
            // form stays open.
            SetSoftlabel();
            return true;
        }

        /// <summary>
        /// Applies the key handling to select_ and stores the result.
        /// </summary>
        private void ScrollControl(int num, int showMax)
        {
            select_ = ScrollControl(num, showMax, select_);
        }

        /// <summary>
        /// Returns the new position. An empty list always gives 0. The up key wraps from 0 to num -
        /// 1, and the down key wraps from num - 1 back to 0.
        /// </summary>
        private int ScrollControl(int num, int showMax, int value) {
            if (num <= 0)
            {
                return 0;
            }
            if (canvas_.CheckKeyRepeat(131072))
            {
                value = (value - 1 + num) % num;
            }
            else if (canvas_.CheckKeyRepeat(524288))
            {
                value = (value + 1) % num;
            }
            ScrollUpdate(num, showMax, value);
            return value;
        }

        public void ScrollUpdate(int num, int showMax)
        {
            ScrollUpdate(num, showMax, select_);
        }

        /// <summary>
        /// Moves scrollValue_ just enough to keep value inside a window of showMax rows, then pulls
        /// it back so no empty rows show past the end. For example, num 10, showMax 7, scrollValue_
        /// 0 and value 8 give 8 - 6 = 2, so rows 2 to 8 are shown. With num 5 and showMax 7, the
        /// loop lowers scrollValue_ to 0.
        /// </summary>
        public void ScrollUpdate(int num, int showMax, int value)
        {
            if (num <= 0)
            {
                return;
            }
            if (value >= scrollValue_ + showMax)
            {
                scrollValue_ = value - (showMax - 1);
            }
            if (value < scrollValue_)
            {
                scrollValue_ = value;
            }
            while (scrollValue_ > 0 && num < (scrollValue_ + showMax))
            {
                scrollValue_--;
            }
        }

        /// <summary>
        /// Moves through a table of showMax rows per page. The up and down keys move within the
        /// page and wrap there, while the side keys jump a whole page and wrap over the page count.
        /// </summary>
        private void ScrollControlTable(int num, int showMax)
        {
            if (num <= 0)
            {
                select_ = 0;
            }
            else
            {
                // roundedNum is num rounded up to a whole number of pages. For example, num 10 and
                // showMax 4 give 12.
                int roundedNum = ((num + showMax) - 1) / showMax * showMax;
                int pagePos = select_ % showMax;
                if (canvas_.CheckKeyRepeat(131072))
                {
                    pagePos = (pagePos - 1 + showMax) % showMax;
                }
                else if (canvas_.CheckKeyRepeat(524288))
                {
                    pagePos = (pagePos + 1) % showMax;
                }
                else if (canvas_.CheckKeyRepeat(65536))
                {
                    // With num 10, showMax 4 and select_ 9, key 65536 gives (9 - 4 + 12) % 12 = 5.
                    // The row is then rebuilt from the page start 4 plus the saved row offset 1,
                    // which is 5.
                    select_ = (select_ - showMax + roundedNum) % roundedNum;
                }
                else if (canvas_.CheckKeyRepeat(262144))
                {
                    select_ = (select_ + showMax) % roundedNum;
                }
                select_ = (select_ / showMax) * showMax + pagePos;
            }
            ScrollUpdateTable(num, showMax);
        }

        /// <summary>
        /// page_ is the page that holds select_. For example, select_ 9 with showMax 4 is on page
        /// 2.
        /// </summary>
        public void ScrollUpdateTable(int num, int showMax)
        {
            if (num <= 0)
            {
                page_ = 0;
            }
            else
            {
                page_ = select_ / showMax;
            }
        }

        /// <summary>
        /// Registers touch area 12 as a strip 3 pixels wide just right of the window box. It spans
        /// the box height minus 2, plus expand. The option passes num, showMax and selectValueType
        /// to the touch handler.
        /// </summary>
        private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType)
        {
            surface.GameView.AddTouch(g, 12, (wnd[WNDRET_BOX_RIGHT] + 2), (wnd[WNDRET_BOX_TOP] + 1), 3, ((wnd[WNDRET_BOX_BOTTOM] - wnd[WNDRET_BOX_TOP]) - 2) + expand, 262144, TouchOption.Create(new int[] { num, showMax, selectValueType }));
        }

        /// <summary>
        /// This overload registers exactly the same area and option as the one above.
        /// </summary>
        private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int value, int selectValueType) {
            surface.GameView.AddTouch(g, 12, (wnd[WNDRET_BOX_RIGHT] + 2), (wnd[WNDRET_BOX_TOP] + 1), 3, ((wnd[WNDRET_BOX_BOTTOM] - wnd[WNDRET_BOX_TOP]) - 2) + expand, 262144, TouchOption.Create(new int[] { num, showMax, selectValueType }));
        }

        /// <summary>
        /// Grows menus_ by one entry each call, copying the old rows first. The order of calls sets
        /// each row's index, which select_ and the touch codes 131072 | i refer to. A state of 0
        /// makes DrawMenu show the row in grey.
        /// </summary>
        private void AddMenu(int menuId, int state)
        {
            if (this.menus_ == null)
            {
                this.menus_ = new int[0][];
            }
            int[][] newMenus = new int[this.menus_.Length + 1][];
            if (this.menus_.Length > 0)
            {
                JSystem.Arraycopy(this.menus_, 0, newMenus, 0, this.menus_.Length);
            }
            newMenus[newMenus.Length - 1] = new int[] { menuId, state };
            this.menus_ = newMenus;
        }

        private void DrawMenu(Graphics g, int type) {
            DrawMenu(g, type, true);
        }

        /// <summary>
        /// The width of the box and its contents scale by frame_ / 3, so the menu grows in over
        /// three steps while FrameMenu raises frame_ from 0 to 3.
        /// </summary>
        private void DrawMenu(Graphics g, int type, bool cursor) {
            int menuHeight = menuHeight_ - 1;
            // Each row takes menuHeight_ - 1 pixels, plus 3 for the border. For example, 4 rows
            // with menuHeight_ 24 need 23 × 4 + 3 = 95 pixels.
            int totalHeight = (menuHeight * this.menus_.Length) + 3;
            int menuWidth = MENU_WIDTH[type];
            int x = 0;
            int y = 0;
            // Shifts the menu left and up so it stays inside the game area. For example, origin x
            // 300, width 100 and game width 320 give x = 320 - 100 - 300 = -80.
            if ((g.GetOriginX() + menuWidth) > this.view_.GetGameWidth())
            {
                x = this.view_.GetGameWidth() - menuWidth - g.GetOriginX();
            }
            if ((g.GetOriginY() + totalHeight) > this.view_.GetGameHeight())
            {
                y = this.view_.GetGameHeight() - totalHeight - g.GetOriginY();
            }
            g.SetColor(Graphics.GetColorOfRGB(0x20, 0x20, 0x20));
            int width = menuWidth * this.frame_ / 3;
            g.DrawRect(x, y, width, (totalHeight * this.frame_) / 3);
            g.SetColor(Graphics.GetColorOfRGB(0x95, 0x4c, 0x0b));
            g.DrawRect(x, y, (menuWidth - 1) * this.frame_ / 3, ((totalHeight - 1) * this.frame_) / 3);
            g.SetColor(Graphics.GetColorOfRGB(0x57, 0x2c, 0x17));
            g.DrawRect(x, y, (menuWidth - 1) * this.frame_ / 3, 0);
            for (int i = 0; i < this.menus_.Length; i++)
            {
                // scale1000 is frame_ × 1000 / 3 (333, 666 or 1000), the scale DrawSeb is given
                // for the row background.
                int scale1000 = (this.frame_ * 0x3e8) / 3;
                // Row backgrounds use frames type × 2 (normal) and type × 2 + 1 (selected) of seb
                // 26.
                int sebFrame = type * 2;
                if (i == this.select_)
                {
                    sebFrame++;
                }
                this.apdat_.DrawSeb(g, x + 1, y + 1 + (menuHeight * i), apdat_.resCom_.seb[26], apdat_.resCom_.img, sebFrame, scale1000, scale1000, -1, menuHeight_);
                int itemX = x + 10;
                if (type == 0)
                {
                    itemX += 10;
                }
                int itemY = (y + 5) + (menuHeight * i);
                if (menuHeight_ == 24)
                {
                    itemY--;
                }
                int tx = 0;
                int tcy = itemY + 3;
                string label = LT(MENU_STR[this.menus_[i][0]]).Trim();
                // Forms of type_ 2 draw an icon from seb 20 before each label, chosen by menu id,
                // and register touch id 8. Other forms draw no icon and register touch id 9.
                if (this.type_ == 2)
                {
                    int iconIndex = 0;
                    int iconMenuId = this.menus_[i][0];
                    switch (iconMenuId)
                    {
                        case 10:
                            {
                                iconIndex = 1;
                                break;
                            }
                        case 0:
                            {
                                iconIndex = 5;
                                break;
                            }
                        case 11:
                            {
                                iconIndex = 0;
                                break;
                            }
                        case 12:
                            {
                                iconIndex = 2;
                                break;
                            }
                        default:
                            {
                                if (iconMenuId == 0x12)
                                {
                                    iconIndex = 4;
                                    break;
                                }
                                if (iconMenuId == 0x13)
                                {
                                    iconIndex = 3;
                                    break;
                                }
                                if (iconMenuId == 0x19)
                                {
                                    iconIndex = 6;
                                }
                                break;
                            }
                    }
                    // The icon is drawn at 0x13 (19) pixels for a row height of 26 and at 0x11
                    // (17) pixels for any other height.
                    if (menuHeight_ == 26)
                    {
                        apdat_.DrawSebScale(g, itemX - 0x10, itemY - 1, apdat_.resCom_.seb[20], iconIndex, 0x13, 0x13);
                    }
                    else
                    {
                        apdat_.DrawSebScale(g, itemX - 0x10, itemY, apdat_.resCom_.seb[20], iconIndex, 0x11, 0x11);
                    }
                    tx = ((x + (menuWidth / 2)) + 9);
                    surface.GameView.AddTouch(g, 8, x, (y + (menuHeight * i)), menuWidth, menuHeight, 131072 | i);
                }
                else
                {
                    if (this.type_ == 0x10)
                    {
                        tx = itemX - 4;
                    }
                    else
                    {
                        tx = itemX;
                    }
                    if (!Jp())
                    {
                        tx -= 3;
                    }
                    if (!Jp() && (this.type_ == 0x10))
                    {
                        tx += 3;
                    }
                    surface.GameView.AddTouch(g, 9, x, (y + (menuHeight * i)), menuWidth, menuHeight, 131072 | i);
                }
                if (i == select_)
                {
                    tcy--;
                }
                // Disabled rows (state 0) are grey whatever the selection. Otherwise the selected
                // row gets the dark colour and the others the light one.
                if (menus_[i][1] == 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(0x80, 0x80, 0x80));
                }
                else if (i == select_)
                {
                    g.SetColor(Graphics.GetColorOfRGB(6, 11, 0x16));
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(0xb6, 0xc4, 170));
                }
                if (this.type_ == 2)
                {
                    g.DrawString(label, tx, tcy, 2);
                }
                else
                {
                    g.DrawString(label, tx, tcy);
                }
                int menuId = this.menus_[i][0];
                bool hasNew = false;
                // The new marker is shown when any related record has new_ set. The loops stop at
                // the first match. Menu 11 checks chip models, 0x13 checks items in state 1 with a
                // lab time, 0x12 checks items on sale, and 0x19 checks save slots 42 to 45.
                if (menuId == 11)
                {
                    for (int j = 0; j < apdat_.chipModels_.Length && !hasNew; j++)
                    {
                        if (apdat_.chipModels_[j] != null)
                        {
                            hasNew = apdat_.chipModels_[j].new_;
                        }
                    }
                }
                if (menuId == 0x13)
                {
                    for (int j = 0; (j < apdat_.itemData_.Length) && !hasNew; j++)
                    {
                        ItemData itemData = apdat_.itemData_[j];
                        if (((itemData != null) && (itemData.state_ == 1)) && (itemData.labTimeMax_ != -1))
                        {
                            hasNew = apdat_.itemData_[j].new_;
                        }
                    }
                }
                if (menuId == 0x12)
                {
                    for (int j = 0; (j < apdat_.itemData_.Length) && !hasNew; j++)
                    {
                        ItemData itemData = apdat_.itemData_[j];
                        if (((itemData != null) && (itemData.state_ == 3)) && itemData.Check(8))
                        {
                            if ((itemData.saleNum_ > 0) || itemData.infinitySale_)
                            {
                                hasNew = apdat_.itemData_[j].new_;
                            }
                        }
                    }
                }
                if (menuId == 0x19)
                {
                    for (int j = 0; (j < 4) && !hasNew; j++)
                    {
                        if (apdat_.save_.ints[0x2a + j] == 1)
                        {
                            hasNew = true;
                        }
                    }
                }
                if (hasNew)
                {
                    this.apdat_.resCom_.DrawSeb(g, (itemX - 0x12), (itemY - 1), 0x1c);
                }
                // The cursor is drawn only on the selected row, only when cursor is true and only
                // while this form is the top form. When x is below 120 it is placed right of the
                // menu using seb 10, otherwise left of it using seb 11.
                if (((i == this.select_) && cursor) && this.apdat_.IsTopForm(this))
                {
                    int cursorOffset = 0;
                    if (type == 2)
                    {
                        cursorOffset = 3;
                    }
                    if (x < 120)
                    {
                        this.apdat_.resCom_.seb[10].Draw(g, (((x + 1) + menuWidth) + 1) + cursorOffset, ((y + 5) + (menuHeight * i)) + 8, this.apdat_.resCom_.img, -1);
                    }
                    else
                    {
                        this.apdat_.resCom_.seb[11].Draw(g, x - 2, ((y + 5) + (menuHeight * i)) + 8, this.apdat_.resCom_.img, -1);
                    }
                }
            }
        }

        private int[] FrameMenu()
        {
            return FrameMenu(-1);
        }

        /// <summary>
        /// Call once per update. Returns the selected {menuId, state} row when confirmed, or null
        /// otherwise. Going back stores backResult in result_ and pops this form.
        /// </summary>
        private int[] FrameMenu(int backResult) {
            // Keeps the opening animation tied to frame rate: each update adds 20 / fps to a
            // running fraction, and frame_ advances by its whole part but at least 1. At 30 fps
            // the fraction grows by about 0.67, and the remainder carries over.
            menuFrameDecimal_ += 20f / this.formMan_.GetFps();
            frame_ += AppData.ClampMin((int)menuFrameDecimal_, 1);
            menuFrameDecimal_ -= (int)menuFrameDecimal_;
            if (frame_ > 3)
            {
                frame_ = 3;
            }
            this.formMan_.DrawAllForms();
            if (canvas_.CheckKeyRepeat(131072))
            {
                select_ = ((select_ + menus_.Length) - 1) % menus_.Length;
            }
            if (canvas_.CheckKeyRepeat(524288))
            {
                select_ = (select_ + 1) % menus_.Length;
            }
            // Side keys 262144 (confirm) and 65536 (back) are enabled when this form has type_ 2,
            // or when the form just below it has id 5 and is a SubForm of type_ 2.
            bool useSideKeys = false;
            if (type_ == 2)
            {
                useSideKeys = true;
            }
            else
            {
                int formIndex = formMan_.GetFormIndex(this);
                if (formIndex > 0)
                {
                    var parentForm = formMan_.GetForm(formIndex - 1);
                    if (parentForm.GetId() == 5 && ((SubForm)parentForm).type_ == 2)
                    {
                        useSideKeys = true;
                    }
                }
            }

            if (canvas_.CheckKeyPulse(1048576) || useSideKeys && canvas_.CheckKeyPulse(262144))
            {
                // frame_ is set to the final step before the redraw, so a confirmed menu is drawn
                // at full size.
                frame_ = 3;
                formMan_.DrawAllForms();
                return menus_[select_];
            }
            if (apdat_.IsPushSoftLabel(2) || useSideKeys && canvas_.CheckKeyPulse(65536))
            {
                result_ = backResult;
                base.Pop();
            }
            else if (apdat_.IsPushSoftLabel(5))
            {
                // Soft label 5 opens the site URL from GameDefines in a browser.
                Canvas.OpenBrowser(GameDefines.URL_SITE);
            }
            return null;
        }

        /// <summary>
        /// Loads resources only for an event that is not cached. Every other cached event is
        /// disposed first, so at most one event's resources stay loaded. Loading also resets frame_
        /// and any animation counters.
        /// </summary>
        private void SetEvent(int index) {
            int eventId = eventIds_[index];
            if (resEvents_[eventId] == null)
            {
                for (int i = 0; i < resEvents_.Length; i++)
                {
                    if (resEvents_[i] != null)
                    {
                        resEvents_[i].Dispose();
                    }
                    resEvents_[i] = null;
                }
                // File names are built from the event id, so event 2 uses "img2.inf" and
                // "seb2.inf".
                resEvents_[eventId] = new ResourceManager("img" + eventId + ".inf", "seb" + eventId + ".inf", null, null, null, null, null);
                resEvents_[eventId].Load(bririlin.unity.io.RecordStore.ReadRecord(1, 3), 3);
                frame_ = 0;
                if (eventAnim_ != null)
                {
                    for (int i = 0; i < eventAnim_.Length; i++)
                    {
                        eventAnim_[i] = 0;
                    }
                }
                // On type_ 7 forms, event 0 sets jingle_ to 3 and events 1 and 2 set it to 4.
                // Other events leave jingle_ unchanged.
                if (type_ == 7)
                {
                    if (eventId == 0)
                    {
                        jingle_ = 3;
                    }
                    if (eventId == 1)
                    {
                        jingle_ = 4;
                    }
                    if (eventId == 2)
                    {
                        jingle_ = 4;
                    }
                }
            }
        }

    }
}
