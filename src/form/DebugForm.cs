/*
 * Implements a debug menu with four screens chosen by state_: a main list of rows that edit save
 * values or run bulk unlocks, a character viewer, a head-and-body combination viewer, and an
 * action preview that animates a Fighter with chosen equipment, motions and body parts. Init
 * builds every lookup list once: visible characters, heads and bodies paired with genders,
 * equipment candidates per slot, part image lists and a deduplicated talk list. It also backs up
 * each character's equip_ array. On each frame Update reads keys and changes the state for the
 * current screen, while Draw renders that screen and advances the effect and viewer counters.
 * GetText supplies the {label, value} rows that Update, Draw and the scroll logic all index by the
 * same position, and Finish writes the equip_ backup back.
 */
using System;

using bririlin.unity.form;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.surface;
using surface;

using battle;
using data;
using game;
using main;
using cfg;

namespace form
{
    /// <summary>
    /// All per-screen positions live in fields, so headIndex_, actionCharaIndex_ and the other
    /// viewer indexes keep their values when the screen returns to the main list and is entered
    /// again. Init resets only state_ and fukidashi_.
    /// </summary>
    public class DebugForm : MyFormBase
    {
        /// <summary>
        /// Singleton data store fetched in Init. Every list below is built from its arrays, so none
        /// of them is usable until Init has run.
        /// </summary>
        AppData apdat_;
        bririlin.unity.ui.Canvas canvas_;
        FormManager formMan_;
        /// <summary>
        /// Row index in the main list. It shares its index space with the rows returned by GetText
        /// and with the _index counter in Update, so both must keep the same row order.
        /// </summary>
        int select_;
        /// <summary>
        /// Values of state_ that pick which screen Update and Draw handle. The three viewer screens
        /// are also gated by MyConfig.DEBUGWINDOW_LITE, and the rows that enter them check that
        /// flag before changing state_.
        /// </summary>
        const int STATE_MAIN = 0;
        const int STATE_CHARA = 1;
        const int STATE_BODY = 2;
        const int STATE_ACTION = 3;
        int state_;
        /// <summary>
        /// Animation counter that Draw advances on the character and body screens, wrapped by
        /// modulo int.MaxValue.
        /// </summary>
        int frame_;
        /// <summary>
        /// Position in charaList_, not a character id. The character-view row resets it to 0 on
        /// entry.
        /// </summary>
        int chara_;
        /// <summary>
        /// Balloon style index shown on the non-PTW menu. Update cycles it within 0..14.
        /// </summary>
        int fukidashi_;
        /// <summary>
        /// Indexes into apdat_.characters_ of every character whose type_ is not -1. The character
        /// screen steps through them, and the head and body gender lookups search them.
        /// </summary>
        int[] charaList_;
        /// <summary>
        /// Rows of {head image id, gender}. The gender comes from the first listed character using
        /// that head, or is -1 when none does. Rows are sorted ascending by gender.
        /// </summary>
        int[][] headList_;
        /// <summary>
        /// Rows of {body code, gender}, built from body image slots. The gender is found as for
        /// heads, by matching a character's body_[0] against the code.
        /// </summary>
        int[][] bodyList_;
        /// <summary>
        /// Number of Draw calls left to show text_ at the bottom of the main screen. ShowText sets
        /// it and Draw counts it down.
        /// </summary>
        public int wait_;
        public string text_ = "";
        /// <summary>
        /// First main-list row that is drawn. Update moves it to keep select_ visible, and touch
        /// input reads and writes it through type 262144.
        /// </summary>
        int scrollValue_;
        int select2_;
        bool all_;
        int keyWait_;
        string keyValue_ = "";
        /// <summary>
        /// Position in headList_ shown on the body screen. It is not reset between visits.
        /// </summary>
        int headIndex_;
        int bodyIndex_;
        int color_;
        /// <summary>
        /// Character indexes eligible for the action preview: non-null, type_ other than 3,
        /// GetStatus(0) above 0, and a first equipImages_ entry other than -1.
        /// </summary>
        int[] actionCharas_;
        /// <summary>
        /// Item indexes grouped by GetEquipPosition into four slots. The preview cycles each slot
        /// through these plus an empty choice.
        /// </summary>
        int[][] actionEquips_;
        /// <summary>
        /// Motion set ids with flag 1 that the current fighter can play in its posture.
        /// UpdateActionMotion rebuilds it whenever character, equipment, flag 1 or posture changes.
        /// </summary>
        int[] actionBaseMotions_;
        /// <summary>
        /// Motion set ids without flag 1 that the fighter can play, filtered by flag 1 and back
        /// arms for ids 9 to 12. These play once when triggered.
        /// </summary>
        int[] actionActionMotions_;
        /// <summary>
        /// Highlighted row in the action preview: 0..8 in mode 0, or a row of actionStructList_ in
        /// mode 1. Toggling the mode resets it to 0.
        /// </summary>
        int actionSelect_;
        /// <summary>
        /// Fighter built for the previewed character. Its frame_ drives the animation, and its flag
        /// bit 1 is the state shown on the 抜刀 row.
        /// </summary>
        battle.Fighter actionFighter_;
        int actionCharaIndex_;
        /// <summary>
        /// Position of each of the four slots in actionEquips_, or -1 for an empty slot.
        /// </summary>
        int[] actionEquipIndex_;
        int actionBaseIndex_;
        int actionActionIndex_;
        /// <summary>
        /// True while the selected action motion plays. It is cleared when the action ends or a
        /// setting changes, which returns drawing to the base motion.
        /// </summary>
        bool actionRun_;
        /// <summary>
        /// Position per row in actionStructList_ for the body part editor of mode 1.
        /// </summary>
        int[] actionStructIndex_;
        /// <summary>
        /// Candidate ids per part row. Row 0 lists head image ids, rows 1 and 2 the equip images
        /// with resource_ 2 or 3 and replace_ set, and rows 3 to 6 the remaining equip images, led
        /// by -1.
        /// </summary>
        int[][] actionStructList_;
        /// <summary>
        /// Copy of every character's equip_ taken in Init and written back in Finish, so equipment
        /// chosen in the action preview is undone when the form closes.
        /// </summary>
        int[][] charaEquipBackup_;
        /// <summary>
        /// Active effects, each an object[] of {int[]{x, y, tick, seb, speed}, frame table}. Draw
        /// advances the tick and removes finished entries.
        /// </summary>
        public java.util.Vector effect_ = new java.util.Vector();
        /// <summary>
        /// Active projectiles as int[]{flight id, x, y, age, startX, startY}. Update moves them and
        /// drops those past x 260.
        /// </summary>
        public java.util.Vector flight_ = new java.util.Vector();
        /// <summary>
        /// Screen origin of the previewed fighter. Projectile and effect spawn points are offsets
        /// from it.
        /// </summary>
        internal int CHARA_X = 60;
        internal int CHARA_Y = 230;
        battle.Fighter pet_;

        /// <summary>
        /// Passes 6 to MyFormBase; all other setup happens in Init.
        /// </summary>
        public DebugForm() : base(6)
        {
        }

        /// <summary>
        /// TalkObject list built in Init and deduplicated by wording. confirm_[0] indexes into it.
        /// </summary>
        public java.util.Vector talks_ = new java.util.Vector();
        /// <summary>
        /// Action preview sub-mode: 0 edits character, equipment and motions, 1 edits body part
        /// images. Soft label 11 toggles it.
        /// </summary>
        int mode_;
        /// <summary>
        /// Indexes for the talk, news and event message rows. Being static, they keep their values
        /// across instances of this form.
        /// </summary>
        private static int[] confirm_ = new int[3];

        /// <summary>
        /// Builds the main list as {label, value} pairs on every call, so values always show
        /// current save data. The PTW layout drops the character-view, combination and balloon rows
        /// and adds the training ground level and animal rows. Update counts rows in exactly this
        /// order.
        /// </summary>
        internal string[][] GetText()
        {
            if (bririlin.common.cfg.Config.PTW)
            {
                // Year and month are stored zero-based and shown plus one, so ints[6] = 0 displays
                // as 1 月.
                return new string[][]{
                    new string[]{"資金",MyFormBase.YEN(apdat_.save_.lngs[0])},
                    new string[]{"年",(apdat_.save_.ints[5] + 1) + " 年"},
                    new string[]{"月",(apdat_.save_.ints[6] + 1) + " 月"},
                    new string[]{"フラグALL",""},
                    new string[]{"演習場Lv",""+apdat_.save_.ints[40]},
                    new string[]{"動物の出現",""},
                    new string[]{"ｷｬﾗｸﾀALL",""},
                    new string[]{"建築ALL",""},
                    new string[]{"ｱｲﾃﾑALL",""},
                    new string[]{"勢力ALL",""},
                    new string[]{"領地ALL",""},
                    new string[]{"演習場ON",""},
                    new string[]{"導入すっ飛ばし",""},

                    new string[]{"ｱｸｼｮﾝ確認",""},
                    new string[]{"会話 確認",(confirm_[0]+1)+"/"+talks_.Size()},
                    new string[]{"記事 確認",(confirm_[1]+1)+"/"+apdat_.newsTitles_.Length},
                    new string[]{"ｲﾍﾞﾝﾄﾒｯｾｰｼﾞ 確認",(confirm_[2]+1)+"/"+apdat_.eventMsgs_.Length},
                    new string[]{"タイトル画面へ",""},
                };
            }
            else
            {
                // The balloon row shows fukidashi_ over 15, matching the modulo-15 cycle in
                // Update.
                return new string[][]{
                    new string[]{"資金",MyFormBase.YEN(apdat_.save_.lngs[0])},
                    new string[]{"年",(apdat_.save_.ints[5] + 1) + " 年"},
                    new string[]{"月",(apdat_.save_.ints[6] + 1) + " 月"},
                    new string[]{"フラグALL",""},
                    new string[]{"ｷｬﾗｸﾀ確認",""},
                    new string[]{"\u3000組み合わせ確認",""},
                    new string[]{"ｷｬﾗｸﾀALL",""},
                    new string[]{"建築ALL",""},
                    new string[]{"ｱｲﾃﾑALL",""},
                    new string[]{"勢力ALL",""},
                    new string[]{"領地ALL",""},
                    new string[]{"演習場ON",""},
                    new string[]{"導入すっ飛ばし",""},

                    new string[]{"ｱｸｼｮﾝ確認",""},
                    new string[]{"ﾌｷﾀﾞｼ確認",fukidashi_+"/"+15},
                    new string[]{"会話 確認",(confirm_[0]+1)+"/"+talks_.Size()},
                    new string[]{"記事 確認",(confirm_[1]+1)+"/"+apdat_.newsTitles_.Length},
                    new string[]{"ｲﾍﾞﾝﾄﾒｯｾｰｼﾞ 確認",(confirm_[2]+1)+"/"+apdat_.eventMsgs_.Length},
                    new string[]{"タイトル画面へ",""}
                };
            }
        }

        public override bool Init()
        {
            // Base setup runs first, then the three singletons are cached for Update and Draw.
            base.Init();

            apdat_ = AppData.GetInstance();
            canvas_ = Canvas.GetInstance();
            formMan_ = FormManager.GetInstance();

            canvas_.DecideKeyState();

            // Update watches soft label 2 to pop the form or to leave a viewer screen.
            SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[2]);

            state_ = STATE_MAIN;

            fukidashi_ = 0;

            // Collects every character index whose type_ is not -1 into charaList_, which the
            // gender lookups below depend on.
            java.util.Vector vec = new java.util.Vector();
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
                Character c = apdat_.characters_[i];
                if (c.type_ == -1) continue;
                vec.AddElement(new java.lang.JInteger(i));
            }
            charaList_ = apdat_.IntegerVectorToIntAry(vec);

            vec = new java.util.Vector();
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
                Character c = apdat_.characters_[i];
                if (c.type_ == -1) continue;
                vec.AddElement(new java.lang.JInteger(i));
            }
            charaList_ = apdat_.IntegerVectorToIntAry(vec);

            // Heads: every non-null head image id, paired with the gender of the first character
            // in charaList_ whose head_ matches, or with -1.
            vec = new java.util.Vector();
            for (int i = 0; i < apdat_.resHead_.img.Length; i++)
            {
                if (apdat_.resHead_.img[i] == null) continue;
                vec.AddElement(new java.lang.JInteger(i));
            }
            headList_ = java.util.JTool.MakeArray<int[][]>(new int[] { vec.Size(), 2 });
            for (int i = 0; i < vec.Size(); i++)
            {
                int id = ((java.lang.JInteger)vec.ElementAt(i)).IntValue();
                headList_[i][0] = id;
                headList_[i][1] = -1;
                for (int j = 0; j < charaList_.Length; j++)
                {
                    Character c = apdat_.characters_[charaList_[j]];
                    if (c.head_ == id)
                    {
                        headList_[i][1] = c.gender_;
                        break;
                    }
                }
            }
            // Bubble sort that moves smaller genders toward the front. The strict comparison keeps
            // equal genders in their scan order, so head ids stay ascending within a gender.
            // Example: genders [1, -1, 0] end as [-1, 0, 1].
            for (int k = 0; k < headList_.Length - 1; k++)
            {
                for (int l = headList_.Length - 1; l > k; l--)
                {
                    if (headList_[l - 1][1] > headList_[l][1])
                    {
                        int[] temp = headList_[l];
                        headList_[l] = headList_[l - 1];
                        headList_[l - 1] = temp;
                    }
                }
            }

            // Bodies: scans image slots 50 to 99 and stores each as code i - 10, so slot 50
            // becomes code 40. DrawHuman reverses this by drawing image 10 + code.
            vec = new java.util.Vector();
            for (int i = 50;
                i < apdat_.resBody_.img.Length && i < 100;
                i++)
            {
                if (apdat_.resBody_.img[i] == null) continue;
                int bodyId = i;
                if (i < 100)
                {
                    bodyId = i - 10;
                }
                vec.AddElement(new java.lang.JInteger(bodyId));
            }
            bodyList_ = java.util.JTool.MakeArray<int[][]>(new int[] { vec.Size(), 2 });
            // A body's gender is taken from the first listed character whose body_[0] equals the
            // code. The body screen uses it to hide bodies of the other gender.
            for (int i = 0; i < vec.Size(); i++)
            {
                int code_ = ((java.lang.JInteger)vec.ElementAt(i)).IntValue();
                bodyList_[i][0] = code_;
                bodyList_[i][1] = -1;
                for (int j = 0; j < charaList_.Length; j++)
                {
                    Character c = apdat_.characters_[charaList_[j]];
                    if (c.body_[0] == code_)
                    {
                        bodyList_[i][1] = c.gender_;
                        break;
                    }
                }
            }

            // Filters candidates for the action preview. equipImages_ must be non-empty with a
            // first entry other than -1, because ChangeActionCharacter reads equipImages_[0] and
            // [1].
            vec = new java.util.Vector();
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
                Character c = apdat_.characters_[i];
                if (c == null || c.type_ == 3 || c.GetStatus(0) <= 0)
                {
                    continue;
                }
                if (apdat_.characters_[i].equipImages_ != null && apdat_.characters_[i].equipImages_.Length > 0 && apdat_.characters_[i].equipImages_[0] != -1)
                {
                    vec.AddElement(new java.lang.JInteger(i));
                }
            }
            actionCharas_ = apdat_.IntegerVectorToIntAry(vec);


            // Four buckets, one per equip position. Items with position -1 are left out, and
            // GetEquipPosition values index tmps directly, so they must lie in 0..3.
            java.util.Vector[] tmps = new java.util.Vector[4];
            for (int i = 0; i < tmps.Length; i++)
            {
                tmps[i] = new java.util.Vector();
            }

            for (int i = 0; i < apdat_.itemData_.Length; i++)
            {
                if (apdat_.itemData_[i] == null) continue;
                ItemData item = apdat_.itemData_[i];
                if (item.GetEquipPosition() == -1) continue;
                tmps[item.GetEquipPosition()].AddElement(new java.lang.JInteger(i));
            }
            actionEquips_ = new int[tmps.Length][];
            for (int i = 0; i < actionEquips_.Length; i++)
            {
                actionEquips_[i] = apdat_.IntegerVectorToIntAry(tmps[i]);
            }

            // The backup holds four columns per character, prefilled with -1. Arraycopy then
            // copies c.equip_.Length entries, so equip_ must not be longer than four.
            charaEquipBackup_ = java.util.JTool.MakeArray<int[][]>(new int[]{apdat_.characters_.Length, 4});
            AppData.ArrayInit(charaEquipBackup_, -1);
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
                if (apdat_.characters_[i] == null) continue;
                Character c = apdat_.characters_[i];
                java.lang.JSystem.Arraycopy(c.equip_, 0, charaEquipBackup_[i], 0, c.equip_.Length);
            }

            // Builds the part lists for mode 1, starting with every non-null head image id as row
            // 0.
            vec = new java.util.Vector();
            java.util.Vector vec2 = new java.util.Vector();
            for (int i = 0; i < apdat_.resHead_.img.Length; i++)
            {
                bririlin.unity.ui.Image img = apdat_.resHead_.img[i];
                if (img == null) continue;
                vec2.AddElement(new java.lang.JInteger(i));
            }
            vec.AddElement(apdat_.IntegerVectorToIntAry(vec2));

            // Sorts equip images by resource_ and replace_: resource_ 2 with replace_ goes to the
            // first list, 3 with replace_ to the second, and the rest to the third. The third list
            // starts with -1 so a part can be cleared.
            java.util.Vector[] vecs = new java.util.Vector[]{
                new java.util.Vector(), new java.util.Vector(),new java.util.Vector()
            };
            vecs[2].AddElement(new java.lang.JInteger(-1));
            for (int i = 0; i < apdat_.equipImageData_.Length; i++)
            {
                EquipImageData img = apdat_.equipImageData_[i];
                if (img.resource_ == 0) continue;//修正不要なら除外
                if (img.resource_ == 2 && img.replace_)
                {
                    vecs[0].AddElement(new java.lang.JInteger(i));
                }
                else if (img.resource_ == 3 && img.replace_)
                {
                    vecs[1].AddElement(new java.lang.JInteger(i));
                }
                else
                {
                    vecs[2].AddElement(new java.lang.JInteger(i));
                }
            }
            //wear
            vec.AddElement(apdat_.IntegerVectorToIntAry(vecs[0]));
            //裏
            vec.AddElement(apdat_.IntegerVectorToIntAry(vecs[1]));
            //特殊
            vec.AddElement(apdat_.IntegerVectorToIntAry(vecs[2]));
            // Counting the line above, the third list is added four times, giving rows 3 to 6 the
            // same choices. actionStructList_ therefore has seven rows, matching the seven names
            // Draw builds for mode 1.
            vec.AddElement(apdat_.IntegerVectorToIntAry(vecs[2]));
            vec.AddElement(apdat_.IntegerVectorToIntAry(vecs[2]));
            vec.AddElement(apdat_.IntegerVectorToIntAry(vecs[2]));

            // Unboxes the vector of arrays into actionStructList_. Its row count also sizes
            // actionStructIndex_, which starts at position 0 for every row.
            actionStructList_ = new int[vec.Size()][];
            for (int i = 0; i < actionStructList_.Length; i++)
            {
                actionStructList_[i] = (int[])vec.ElementAt(i);
            }
            actionStructIndex_ = new int[actionStructList_.Length];
            AppData.ArrayInit(actionStructIndex_, 0);

            // Must come after actionCharas_, actionEquips_ and actionStructList_ are built,
            // because ChangeActionCharacter reads all three to create actionFighter_ and seed the
            // slot and part indexes.
            ChangeActionCharacter();

            // The talk list begins with each AppData.talks_ string as is, marked data_ = true,
            // with no speaker and an empty argument.
            talks_ = new java.util.Vector();
            for (int i = 0; i < AppData.talks_.Length; i++)
            {
                TalkObject tmp = new TalkObject();
                tmp.chara_ = -1;
                tmp.text_ = AppData.talks_[i];
                tmp.arg_ = "";
                tmp.data_ = true;
                talks_.Add(tmp);
            }
            // Adds each character's special exec, employ and come talk lines. Each is formatted as
            // id, type, -1 and text joined by tabs, the layout the key step below splits.
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
                Character c = apdat_.characters_[i];
                if (c == null) continue;

                if (c.specialExecTalkText_ != null)
                {
                    for (int j = 0; j < c.specialExecTalkText_.Length; j++)
                    {
                        TalkObject tmp = new TalkObject();
                        tmp.chara_ = c.id_;
                        tmp.text_ = c.id_ + "\t" + c.specialExecTalkType_ + "\t" + (-1) + "\t" + c.specialExecTalkText_[j];
                        tmp.arg_ = "";
                        talks_.Add(tmp);
                    }
                }
                if (c.specialEmployTalkText_ != null)
                {
                    for (int j = 0; j < c.specialEmployTalkText_.Length; j++)
                    {
                        TalkObject tmp = new TalkObject();
                        tmp.chara_ = c.id_;
                        tmp.text_ = c.id_ + "\t" + c.specialEmployTalkType_ + "\t" + (-1) + "\t" + c.specialEmployTalkText_[j];
                        tmp.arg_ = "";
                        talks_.Add(tmp);
                    }
                }
                if (c.specialComeTalkText_ != null)
                {
                    for (int j = 0; j < c.specialComeTalkText_.Length; j++)
                    {
                        TalkObject tmp = new TalkObject();
                        tmp.chara_ = c.id_;
                        tmp.text_ = c.id_ + "\t" + c.specialComeTalkType_ + "\t" + (-1) + "\t" + c.specialComeTalkText_[j];
                        tmp.arg_ = "";
                        talks_.Add(tmp);
                    }
                }
            }
            // Lord talk lines use the given speaker. When that speaker is -1, one is picked from
            // the lord's joined characters and from its soldier series with a positive ratio.
            for (int i = 0; i < apdat_.lordData_.Length; i++)
            {
                LordData lord = apdat_.lordData_[i];
                if (lord == null) continue;

                if (lord.specialTalkText_ != null)
                {
                    for (int j = 0; j < lord.specialTalkText_.Length; j++)
                    {
                        if (lord.specialTalkText_[j] == null) continue;
                        for (int k = 0; k < lord.specialTalkText_[j].Length; k++)
                        {
                            TalkObject tmp = new TalkObject();
                            tmp.chara_ = lord.specialTalkChara_[j];

                            if (tmp.chara_ == -1)
                            {
                                java.util.Vector baked = new java.util.Vector();
                                for (int h = 0; h < lord.joinCharacters_.Length; h++)
                                {
                                    if (lord.joinCharacters_[h][0] != -1)
                                    {
                                        baked.Add(apdat_.characters_[lord.joinCharacters_[h][0]]);
                                    }
                                }
                                for (int h = 0; h < lord.soldiersChara_.Length; h++)
                                {
                                    if (lord.soldiersChara_[h] != -1 && lord.soldiersRatio_[h] > 0)
                                    {
                                        baked.Add(Character.seriesTable_[lord.soldiersChara_[h]][0]);
                                    }
                                }

                                // Speaker score: ratioValue_, plus 1000 when flag 128 is off,
                                // times 100, plus 4, 1, 2 or 3 for soldier types 0 to 3, then
                                // divided by 100 for type_ 3. Example: ratio 5 with flag 128 set
                                // and soldier type 0 scores 504. The highest score wins, and ties
                                // keep the earlier candidate.
                                int max = int.MinValue;
                                int reply = -1;
                                for (int h = 0; h < baked.Size(); h++)
                                {
                                    Character c = (Character)baked.ElementAt(h);
                                    int x = c.ratioValue_;
                                    if (!c.Check(128)) x += 1000;

                                    x *= 100;
                                    if (c.GetSoldierType() == 0) x += 4;
                                    if (c.GetSoldierType() == 1) x += 1;
                                    if (c.GetSoldierType() == 2) x += 2;
                                    if (c.GetSoldierType() == 3) x += 3;
                                    if (c.type_ == 3) x /= 100;

                                    if (max < x)
                                    {
                                        max = x;
                                        reply = c.id_;
                                    }
                                }

                                // Stays -1 when the lord had no candidate.
                                tmp.chara_ = reply;
                            }

                            tmp.text_ = tmp.chara_ + "\t" + lord.specialTalkType_[j] + "\t" + (-1) + "\t" + lord.specialTalkText_[j][k];
                            tmp.arg_ = "";
                            talks_.Add(tmp);

                        }
                    }
                }
            }

            // key_ joins every tab field after the first three, so the same wording from different
            // characters or types compares equal.
            for (int i = 0; i < talks_.Size(); i++)
            {
                TalkObject t = (TalkObject)talks_.ElementAt(i);
                String[] spl = StringUtil.Split(t.text_, "\t");
                t.key_ = "";
                for (int j = 3; j < spl.Length; j++)
                {
                    t.key_ += spl[j];
                }
            }
            // Removes later copies of each key and keeps the first. Scanning j backward means
            // RemoveElementAt only shifts entries already checked. Example: keys [a, b, a] become
            // [a, b].
            for (int i = 0; i < talks_.Size(); i++)
            {
                TalkObject t = (TalkObject)talks_.ElementAt(i);
                for (int j = talks_.Size() - 1; j >= i + 1; j--)
                {
                    TalkObject other = (TalkObject)talks_.ElementAt(j);
                    if (t.key_.Equals(other.key_))
                    {
                        talks_.RemoveElementAt(j);
                    }
                }
            }


            return true;
        }

        public override bool Update()
        {
            base.Update();
            // Incremented on every Update while this form is current.
            apdat_.save_.ints[24]++;

            // Rows are fetched each frame so ShowText can flash the label of the row just used.
            string[][] _data = this.GetText();

            // Each row test runs _index++ whether or not it matches, so _index ends as the number
            // of rows and select_ wraps over it. A row added here must also be added to GetText at
            // the same position.
            if(state_ == STATE_MAIN){

                int _index = 0;

                // 資金
                if(select_ == _index++){
                    // Funds step by 10000 per key repeat and are floored at 0 by ClampMin; there
                    // is no upper limit.
                    if(canvas_.CheckKeyRepeat(65536)){
                        apdat_.save_.lngs[0] = AppData.ClampMin(apdat_.save_.lngs[0] - 10000, 0);
                    }
                    if(canvas_.CheckKeyRepeat(262144)){
                        apdat_.save_.lngs[0] = apdat_.save_.lngs[0] + 10000;
                    }
                }
                // 年
                if(select_ == _index++){
                    if(canvas_.CheckKeyRepeat(65536)){
                        // Year index is floored at 0 with no upper limit.
                        apdat_.save_.ints[5] = AppData.ClampMin(apdat_.save_.ints[5] - 1, 0);
                    }
                    if(canvas_.CheckKeyRepeat(262144)){
                        apdat_.save_.ints[5] = apdat_.save_.ints[5] + 1;
                    }

                }
                // 月
                if(select_ == _index++){
                    // Month index stays within 0..11, shown as 1 to 12.
                    if(canvas_.CheckKeyRepeat(65536)){
                        apdat_.save_.ints[6] = AppData.ClampMin(apdat_.save_.ints[6] - 1, 0);
                    }
                    if(canvas_.CheckKeyRepeat(262144)){
                        apdat_.save_.ints[6] = AppData.ClampMax(apdat_.save_.ints[6] + 1, 11);
                    }
                }
                // フラグall
                if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                    // Sets the low 16 bits of save_.ints[11], sets sysSave_.ints[11] to 1, then
                    // flashes the row label.
                    apdat_.save_.ints[11] |= 0xFFFF;
                    apdat_.sysSave_.ints[11] = 1;
                    this.ShowText(_data[select_][0]);
                }

                // PTW builds have the training ground level row, kept within 1..99, and a row that
                // runs events 200 through 206 in order. Other builds have the two viewer rows
                // instead.
                if(bririlin.common.cfg.Config.PTW){
                    // 演習場LV
                    if(select_ == _index++ ){
                        if(canvas_.CheckKeyRepeat(65536)){
                            apdat_.save_.ints[40] = AppData.ClampMin(apdat_.save_.ints[40] - 1, 1);
                        }
                        if(canvas_.CheckKeyRepeat(262144)){
                            apdat_.save_.ints[40] = AppData.ClampMax(apdat_.save_.ints[40] + 1, 99);
                        }
                    }
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        for(int i = 200 ; i <= 206; i++){
                            apdat_.ExecEvent(i);
                        }
                        this.ShowText(_data[select_][0]);
                    }

                }else{
                    // ｷｬﾗｸﾀ確認
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        if (!MyConfig.DEBUGWINDOW_LITE)
                        {
                            chara_ = 0;
                            state_ = STATE_CHARA;
                        }
                    }
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        if (!MyConfig.DEBUGWINDOW_LITE)
                        {
                            state_ = STATE_BODY;
                        }
                    }

                }

                    // ｷｬﾗｸﾀALL
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // Calls ChangeState(1) on every character whose type_ is not -1.
                        for (int i = 0; i < apdat_.characters_.Length; i++)
                        {
                            if (apdat_.characters_[i].type_ != -1)
                            {
                                apdat_.characters_[i].ChangeState(1);
                            }
                        }
                        this.ShowText(_data[select_][0]);
                    }
                    // 建築ALL
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // For chip models with flag 2048, ChangeState(1) is attempted with any
                        // exception discarded, and those with flag 128 also get haveNum_ 99.
                        for (int i = 0; i < apdat_.chipModels_.Length; i++)
                        {
                            if (apdat_.chipModels_[i] != null && apdat_.chipModels_[i].Check(2048))
                            {
                                try
                                {
                                    apdat_.chipModels_[i].ChangeState(1);
                                }
                                catch (System.Exception)
                                {
                                }
                                if (apdat_.chipModels_[i].Check(128))
                                {
                                    apdat_.chipModels_[i].haveNum_ = 99;
                                }
                            }
                        }
                        this.ShowText(_data[select_][0]);
                    }
                    // ｱｲﾃﾑALL
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // Items in state 0 move to state 3, and every non-null item's stock_
                        // becomes 99 whatever its state.
                        for (int i = 0; i < apdat_.itemData_.Length; i++)
                        {
                            ItemData item = apdat_.itemData_[i];
                            if (item == null) continue;
                            if (item.state_ == 0)
                            {
                                item.ChangeState(3);
                            }
                            item.stock_ = 99;
                        }
                        this.ShowText(_data[select_][0]);
                    }
                    // 勢力ALL
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // Lords of type_ 1 not yet in state 2 go to state 2, and types 2 to 4 go
                        // to state 1. WorldMapRoadUpdate then refreshes roads for the new states.
                        for (int i = 0; i < apdat_.lordData_.Length; i++)
                        {
                            LordData lord = apdat_.lordData_[i];
                            if (lord == null) continue;
                            if (lord.type_ == 1 && lord.state_ != 2)
                            {
                                lord.ChangeState(2);
                            }
                            if (lord.type_ == 2
                              || lord.type_ == 3
                              || lord.type_ == 4)
                            {
                                lord.ChangeState(1);
                            }
                        }
                        apdat_.WorldMapRoadUpdate();
                        this.ShowText(_data[select_][0]);
                    }
                    // 領地ALL
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // Territories in state 2 or 3 are skipped. Every other one is set to state
                        // 2 after its chips are processed, even when processing threw, because the
                        // exception is only logged.
                        for (int i = 0; i < apdat_.territoryData_.Length; i++)
                        {
                            TerritoryData td = apdat_.territoryData_[i];
                            if (td.state_ == 3 || td.state_ == 2)
                            {
                                continue;
                            }

                            try
                            {
                                for (int j = 0; j < td.mapchips_.Size(); j++)
                                {
                                    MapChip chip = (MapChip)td.mapchips_.ElementAt(j);
                                    ChipModel cm = chip.GetModel();

                                    // Chips of model 51 are destroyed unless their ground model
                                    // has flag 16, and are not processed further in either case.
                                    if (chip.GetModelId() == 51)
                                    {
                                        if (!apdat_.chipModels_[chip.groundModel_].Check(16))
                                        {
                                            apdat_.map_.Destruct(chip);
                                        }
                                        continue;
                                    }

                                    // Chips without flag 4096 are skipped. Those with flag 262144
                                    // are replaced by a model 105 building on the same cell, with
                                    // xi_ and yi_ read before Destruct removes the chip.
                                    if (!chip.Check(4096)) continue;

                                    if (chip.Check(262144))
                                    {
                                        int xi = chip.xi_;
                                        int yi = chip.yi_;
                                        apdat_.map_.Destruct(chip);
                                        apdat_.map_.Build(105, xi, yi, true);
                                        continue;
                                    }

                                    // Registers the chip's building in the map's per-model and
                                    // per-type tables. When the model has flag 2048 and state 0,
                                    // it is unlocked, and event 148 for type 8 or 149 for type 9
                                    // runs unless it already ran. The event gets the model name
                                    // and item data_[0]'s name joined by a tab.
                                    Building b = chip.GetBuilding();
                                    ((java.util.Vector)apdat_.map_.modelTable_[b.model_.id_]).AddElement(b);
                                    ((java.util.Vector)apdat_.map_.modelTypeTable_[b.model_.type_]).AddElement(b);
                                    if (b.model_.Check(2048) && b.model_.state_ == 0)
                                    {
                                        cm.ChangeState(1);
                                        if (cm.type_ == 8 && !apdat_.CheckAlreadyEvent(148))
                                        {
                                            apdat_.ExecEvent(148, cm.name_ + "\t" + apdat_.itemData_[cm.data_[0]].name_);
                                        }
                                        if (cm.type_ == 9 && !apdat_.CheckAlreadyEvent(149))
                                        {
                                            apdat_.ExecEvent(149, cm.name_ + "\t" + apdat_.itemData_[cm.data_[0]].name_);
                                        }
                                    }
                                }
                            }
                            catch (System.Exception e)
                            {
                                Log.Info(e);
                            }
                            td.ChangeState(2);
                        }

                        this.ShowText(_data[select_][0]);
                        // After the map changes, territory lookup and neighbor route costs are
                        // recomputed. Failures are logged, and the game form's offscreen is reset
                        // either way.
                        try
                        {
                            apdat_.map_.UpdateFindTerritory();
                            apdat_.map_.UpdateNeighborRouteCost();
                        }
                        catch (System.Exception e)
                        {
                            Log.Info(e);
                        }
                        apdat_.frmGame_.ResetOffscreen();
                    }
                    // 演習場ON
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // Places the imperial lord at its appear position, writes its id into
                        // worldMapLord_ at row position_[1] and column position_[0], then
                        // activates it and bumps event counter 157.
                        int[] pos = apdat_.lordImperial_.GetAppearPosition();
                        apdat_.lordImperial_.position_ = AppData.ArrayCopy(pos);
                        apdat_.worldMapLord_[apdat_.lordImperial_.position_[1]][apdat_.lordImperial_.position_[0]] = apdat_.lordImperial_.id_;
                        apdat_.lordImperial_.ChangeState(1);
                        apdat_.eventNum_[157]++;
                        apdat_.WorldMapRoadUpdate();
                        this.ShowText(_data[select_][0]);
                    }

                    // 導入すっ飛ばし
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // Clears delayed events and processes territories 2 to 4 like the
                        // territory row. It then spawns a villager for each exec script entry
                        // whose first value is 15, using the second value as the character index.
                        apdat_.delayEvents_.RemoveAllElements();
                        for (int i = 2; i <= 4; i++)
                        {
                            TerritoryData td = apdat_.territoryData_[i];
                            try
                            {
                                for (int j = 0; j < td.mapchips_.Size(); j++)
                                {
                                    MapChip chip = (MapChip)td.mapchips_.ElementAt(j);
                                    ChipModel cm = chip.GetModel();

                                    if (chip.GetModelId() == 51)
                                    {
                                        if (!apdat_.chipModels_[chip.groundModel_].Check(16))
                                        {
                                            apdat_.map_.Destruct(chip);
                                        }
                                        continue;
                                    }

                                    if (!chip.Check(4096)) continue;

                                    if (chip.Check(262144))
                                    {
                                        int xi = chip.xi_;
                                        int yi = chip.yi_;
                                        apdat_.map_.Destruct(chip);
                                        apdat_.map_.Build(105, xi, yi, true);
                                        continue;
                                    }

                                    Building b = chip.GetBuilding();
                                    ((java.util.Vector)apdat_.map_.modelTable_[b.model_.id_]).AddElement(b);
                                    ((java.util.Vector)apdat_.map_.modelTypeTable_[b.model_.type_]).AddElement(b);
                                    if (b.model_.Check(2048) && b.model_.state_ == 0)
                                    {
                                        cm.ChangeState(1);
                                        if (cm.type_ == 8 && !apdat_.CheckAlreadyEvent(148))
                                        {
                                            apdat_.ExecEvent(148, cm.name_ + "\t" + apdat_.itemData_[cm.data_[0]].name_);
                                        }
                                        if (cm.type_ == 9 && !apdat_.CheckAlreadyEvent(149))
                                        {
                                            apdat_.ExecEvent(149, cm.name_ + "\t" + apdat_.itemData_[cm.data_[0]].name_);
                                        }
                                    }
                                }
                            }
                            catch (System.Exception e)
                            {
                                Log.Info(e);
                            }
                            td.ChangeState(2);

                            for (int j = 0; j < td.execsScript_.Length; j++)
                            {
                                if (td.execsScript_[j][0] == 15)
                                {
                                    apdat_.frmGame_.AppearNewVillager(apdat_.characters_[td.execsScript_[j][1]], true, false);
                                }
                            }
                        }
                        // Bumps event counters 139, 140 and 132 and spawns the villagers listed in
                        // event 132's script entries whose first value is 15.
                        apdat_.eventNum_[139]++;

                        apdat_.eventNum_[140]++;

                        apdat_.eventNum_[132]++;
                        for (int i = 0; i < apdat_.eventData_[132].execsScript_.Length; i++)
                        {
                            if (apdat_.eventData_[132].execsScript_[i][0] == 15)
                            {
                                apdat_.frmGame_.AppearNewVillager(apdat_.characters_[apdat_.eventData_[132].execsScript_[i][1]], true, false);
                            }
                        }

                        // ORs 125 into save_.ints[11]. These bits are a subset of the 0xFFFF set
                        // by the flag row.
                        apdat_.save_.ints[11] |= 125;

                        this.ShowText(_data[select_][0]);
                        try
                        {
                            apdat_.map_.UpdateFindTerritory();
                            apdat_.map_.UpdateNeighborRouteCost();
                        }
                        catch (System.Exception e)
                        {
                            Log.Info(e);
                        }
                        apdat_.frmGame_.ResetOffscreen();
                    }
                    // アクション確認
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        // Enters the action preview in mode 0 and changes the soft labels, so
                        // label 11 can toggle the preview mode.
                        if (!MyConfig.DEBUGWINDOW_LITE)
                        {
                            state_ = STATE_ACTION;
                            mode_ = 0;
                            this.SetSoftLabel(AppData.softLabels_[11], AppData.softLabels_[2]);
                            this.ShowText(_data[select_][0]);
                        }
                    }
                    // ﾌｷﾀﾞｼ確認
                    if(!bririlin.common.cfg.Config.PTW && select_ == _index++){
                        if(canvas_.CheckKeyRepeat(65536)){
                            fukidashi_ = (fukidashi_ - 1 + 15) % 15;
                        }
                        if(canvas_.CheckKeyRepeat(262144)){
                            fukidashi_ = (fukidashi_ + 1 + 15) % 15;
                        }
                    }
                    // 会話確認
                    if(select_ == _index++){
                        // Talk, news and event message indexes wrap within their list sizes, so
                        // these lists must not be empty. The trigger key pushes a sub-form and
                        // returns the result of Push, ending this Update early.
                        if(canvas_.CheckKeyRepeat(65536)){
                            confirm_[0] = (confirm_[0] - 1 + talks_.Size()) % talks_.Size();
                        }
                        if(canvas_.CheckKeyRepeat(262144)){
                            confirm_[0] = (confirm_[0] + 1 + talks_.Size()) % talks_.Size();
                        }
                        if(canvas_.CheckKeyPulse(1048576))
                        {
                            TalkObject to = (TalkObject)talks_.ElementAt(confirm_[0]);
                            return this.Push(SubForm.MakeTalkForm(to.text_, to.arg_));
                        }
                    }
                    // 記事確認
                    if(select_ == _index++){
                        if(canvas_.CheckKeyRepeat(65536)){
                            confirm_[1] = (confirm_[1] - 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
                        }
                        if(canvas_.CheckKeyRepeat(262144)){
                            confirm_[1] = (confirm_[1] + 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
                        }
                        if(canvas_.CheckKeyPulse(1048576))
                        {
                            return this.Push(SubForm.MakeNews(confirm_[1], null));
                        }
                    }

                    // ｲﾍﾞﾝﾄﾒｯｾｰｼﾞ確認
                    if(select_ == _index++){
                        if(canvas_.CheckKeyRepeat(65536)){
                            confirm_[2] = (confirm_[2] - 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
                        }
                        if(canvas_.CheckKeyRepeat(262144)){
                            confirm_[2] = (confirm_[2] + 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
                        }
                        if(canvas_.CheckKeyPulse(1048576))
                        {
                            return this.Push(SubForm.MakeEvent(apdat_.eventMsgs_[confirm_[2]], null));
                        }
                    }
                    // タイトル画面へ
                    if(select_ == _index++ && canvas_.CheckKeyPulse(1048576)){
                        return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
                    }

                    // n is how many 14-pixel rows fit below a 14-pixel margin, and select_ wraps
                    // over _index rows. Example: height 240 gives n = 16, so moving to row 17 sets
                    // scrollValue_ to 17 - 15 = 2.
                    int n = (view_.GetGameHeight() - 14) / 14;
                    if (canvas_.CheckKeyRepeat(131072)) select_ = ((select_ - 1 + _index) % _index);
                    if (canvas_.CheckKeyRepeat(524288)) select_ = ((select_ + 1 + _index) % _index);
                    if (select_ >= (scrollValue_ + n)) scrollValue_ = select_ - (n - 1);
                    if (select_ < scrollValue_) scrollValue_ = select_;
                    // Pulls scrollValue_ back while the window would run past the last row, so a
                    // shorter list ends at the bottom of the window.
                    while (scrollValue_ > 0 && GetText().Length < (scrollValue_ + n))
                    {
                        scrollValue_--;
                    }

                // Soft label 2 pops this form. It is tested after the row handlers, so a row that
                // already returned takes effect instead.
                if(apdat_.IsPushSoftLabel(2)){
                    return formMan_.Pop();
                }

            }else if(state_ == STATE_CHARA && !MyConfig.DEBUGWINDOW_LITE){
                // Character screen: the two step keys move through charaList_ with wraparound, and
                // soft label 2 returns to the main list.
                if (canvas_.CheckKeyRepeat(65536))
                {
                    chara_ = (chara_ - 1 + charaList_.Length) % charaList_.Length;
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    chara_ = (chara_ + 1 + charaList_.Length) % charaList_.Length;
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    state_ = STATE_MAIN;
                }

            }else if(state_ == STATE_BODY && !MyConfig.DEBUGWINDOW_LITE){
                // Body screen: the two step keys move through headList_ with wraparound, and soft
                // label 2 returns to the main list.
                if (canvas_.CheckKeyRepeat(65536))
                {
                    headIndex_ = (headIndex_ - 1 + headList_.Length) % headList_.Length;
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    headIndex_ = (headIndex_ + 1 + headList_.Length) % headList_.Length;
                }
                if (apdat_.IsPushSoftLabel(2))
                {
                    state_ = STATE_MAIN;
                }

            }else if(state_ == STATE_ACTION && !MyConfig.DEBUGWINDOW_LITE){
                // Each frame the action preview moves projectiles, handles input for the current
                // mode, then advances the fighter and spawns projectiles and effects for a playing
                // action.
                Character c = actionFighter_.GetCharacter();
                int motion = c.GetMotionType();
                int arms = c.GetArmsType();


                // Projectiles advance by their FlightData speed_ and age by one. Those past x 260
                // are removed, iterating backward so removal skips no entry.
                for (int i = flight_.Size() - 1; i >= 0; i--)
                {
                    int[] objs = (int[])flight_.ElementAt(i);
                    FlightData data = apdat_.flightData_[objs[0]];
                    objs[1] += data.speed_;
                    objs[3]++;
                    if (260 < objs[1])
                    {
                        flight_.RemoveElementAt(i);
                    }
                }

                // The frame advances below only when frame_ still equals this value, so when input
                // sets frame_ to 0 from a nonzero value, frame 0 holds for one Update.
                int beforeFrame = actionFighter_.frame_;
                if (mode_ == 0)
                {
                    // Mode 0 rows wrap over nine entries. Row 0 switches character and rebuilds
                    // the fighter only when the index actually changed.
                    if (canvas_.CheckKeyRepeat(131072))
                    {
                        actionSelect_ = (actionSelect_ - 1 + 9) % 9;
                    }
                    if (canvas_.CheckKeyRepeat(524288))
                    {
                        actionSelect_ = (actionSelect_ + 1 + 9) % 9;
                    }
                    if (actionSelect_ == 0)
                    {
                        int tmp = actionCharaIndex_;
                        if (canvas_.CheckKeyRepeat(65536))
                        {
                            actionCharaIndex_ = (actionCharaIndex_ - 1 + actionCharas_.Length) % actionCharas_.Length;
                        }
                        if (canvas_.CheckKeyRepeat(262144))
                        {
                            actionCharaIndex_ = (actionCharaIndex_ + 1 + actionCharas_.Length) % actionCharas_.Length;
                        }
                        if (tmp != actionCharaIndex_)
                        {
                            ChangeActionCharacter();
                        }

                    }
                    else if (actionSelect_ < 5)
                    {
                        // Rows 1 to 4 pick equipment for slots 0 to 3, cycling through -1 (empty)
                        // and each list position. The formula shifts by one so -1 maps to 0 before
                        // the modulo. With 3 items, stepping up from 2 gives (2 + 1 + 1 + 4) % 4 -
                        // 1 = -1.
                        int index = actionSelect_ - 1;
                        int tmp = actionEquipIndex_[index];
                        if (canvas_.CheckKeyRepeat(65536))
                        {
                            actionEquipIndex_[index] = (actionEquipIndex_[index] + 1 - 1 + (actionEquips_[index].Length + 1)) % (actionEquips_[index].Length + 1) - 1;

                        }
                        if (canvas_.CheckKeyRepeat(262144))
                        {
                            actionEquipIndex_[index] = (actionEquipIndex_[index] + 1 + 1 + (actionEquips_[index].Length + 1)) % (actionEquips_[index].Length + 1) - 1;
                        }
                        if (tmp != actionEquipIndex_[index])
                        {
                            // Writes the choice into both the fighter's and the character's
                            // equip_. Finish restores the character copy from charaEquipBackup_.
                            actionFighter_.equip_[index] = actionFighter_.GetCharacter().equip_[index] = actionEquipIndex_[index] == -1 ? -1 : actionEquips_[index][actionEquipIndex_[index]];
                            ChangeActionEquip();
                        }

                    }
                    else if (actionSelect_ == 5)
                    {
                        // Row 5 toggles fighter flag 1 with either key, stops any playing action,
                        // restarts at frame 0 and rebuilds the motion lists, since which motions
                        // exist depends on that flag.
                        if (canvas_.CheckKeyRepeat(65536)
                          || canvas_.CheckKeyRepeat(262144))
                        {
                            if (actionFighter_.Check(1))
                            {
                                actionFighter_.flag_ = BitUtil.Off(actionFighter_.flag_, 1);
                            }
                            else
                            {
                                actionFighter_.flag_ = BitUtil.On(actionFighter_.flag_, 1);
                            }

                            actionRun_ = false;
                            actionFighter_.frame_ = 0;
                            this.UpdateActionMotion();
                        }

                    }
                    else if (actionSelect_ == 6)
                    {
                        // Row 6 switches posture between 0 and 1. It is locked while posture_ is
                        // 2, which ChangeActionEquip sets when the pet has flag 8.
                        if (actionFighter_.posture_ != 2)
                        {
                            int beforePosture = actionFighter_.posture_;
                            if (canvas_.CheckKeyRepeat(65536))
                            {
                                actionFighter_.posture_ = (actionFighter_.posture_ - 1 + 2) % 2;
                            }
                            if (canvas_.CheckKeyRepeat(262144))
                            {
                                actionFighter_.posture_ = (actionFighter_.posture_ + 1 + 2) % 2;
                            }
                            if (beforePosture != actionFighter_.posture_)
                            {
                                actionRun_ = false;
                                actionFighter_.frame_ = 0;
                                this.UpdateActionMotion();
                            }
                        }
                    }
                    else if (actionSelect_ == 7)
                    {
                        // Row 7 picks the base motion and restarts its frame when the choice
                        // changes.
                        int beforeBase = actionBaseIndex_;
                        if (canvas_.CheckKeyRepeat(65536))
                        {
                            actionBaseIndex_ = (actionBaseIndex_ - 1 + actionBaseMotions_.Length) % actionBaseMotions_.Length;
                        }
                        if (canvas_.CheckKeyRepeat(262144))
                        {
                            actionBaseIndex_ = (actionBaseIndex_ + 1 + actionBaseMotions_.Length) % actionBaseMotions_.Length;
                        }
                        if (beforeBase != actionBaseIndex_)
                        {
                            actionFighter_.frame_ = 0;
                        }

                    }
                    else if (actionSelect_ == 8)
                    {
                        // Row 8 picks the action motion. A playing action stops only when the
                        // choice actually changed.
                        int beforeAction = actionActionIndex_;
                        if (canvas_.CheckKeyRepeat(65536))
                        {
                            actionActionIndex_ = (actionActionIndex_ - 1 + actionActionMotions_.Length) % actionActionMotions_.Length;
                        }
                        if (canvas_.CheckKeyRepeat(262144))
                        {
                            actionActionIndex_ = (actionActionIndex_ + 1 + actionActionMotions_.Length) % actionActionMotions_.Length;
                        }
                        if (actionRun_ && actionActionIndex_ != beforeAction)
                        {
                            actionRun_ = false;
                            actionFighter_.frame_ = 0;
                        }
                    }

                }
                else if (mode_ == 1)
                {//キャラ確認　カスタム
                    // Mode 1 edits body parts on the character itself: row 0 sets head_, and later
                    // rows set equipImages_[row - 1]. When the row is past its end, the array
                    // grows and is filled with -1. UpdateRenderInfo then refreshes the look.
                    if (canvas_.CheckKeyRepeat(131072))
                    {
                        actionSelect_ = (actionSelect_ - 1 + actionStructList_.Length) % actionStructList_.Length;
                    }
                    if (canvas_.CheckKeyRepeat(524288))
                    {
                        actionSelect_ = (actionSelect_ + 1 + actionStructList_.Length) % actionStructList_.Length;
                    }
                    int tmp = actionStructIndex_[actionSelect_];
                    if (canvas_.CheckKeyRepeat(65536))
                    {
                        actionStructIndex_[actionSelect_] = (actionStructIndex_[actionSelect_] - 1 + actionStructList_[actionSelect_].Length) % actionStructList_[actionSelect_].Length;
                    }
                    if (canvas_.CheckKeyRepeat(262144))
                    {
                        actionStructIndex_[actionSelect_] = (actionStructIndex_[actionSelect_] + 1 + actionStructList_[actionSelect_].Length) % actionStructList_[actionSelect_].Length;
                    }

                    if (tmp != actionStructIndex_[actionSelect_])
                    {
                        int partId = actionStructList_[actionSelect_][actionStructIndex_[actionSelect_]];
                        if (actionSelect_ == 0)
                        {
                            c.head_ = partId;
                        }
                        else
                        {
                            int index = actionSelect_ - 1;
                            if (index >= c.equipImages_.Length)
                            {
                                int[] newImages = new int[index + 1];
                                AppData.ArrayInit(newImages, -1);
                                java.lang.JSystem.Arraycopy(c.equipImages_, 0, newImages, 0, c.equipImages_.Length);
                                c.equipImages_ = newImages;
                            }
                            c.equipImages_[index] = partId;
                        }
                        c.UpdateRenderInfo();
                    }
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    // The trigger key starts the selected action motion from frame 0 in either
                    // mode.
                    actionRun_ = true;
                    actionFighter_.frame_ = 0;
                }
                if (beforeFrame == actionFighter_.frame_)
                {
                    actionFighter_.frame_++;
                    if (actionRun_)
                    {
                        // While an action plays, its motion set id drives projectile spawning,
                        // effect queuing and end-of-action handling below.
                        int actionSetId = actionActionMotions_[actionActionIndex_];
                        MotionSetData setData = apdat_.motionSetData_[actionSetId];
                        MotionData data = apdat_.GetMotion(actionFighter_.GetCharacter(), actionSetId, actionFighter_.Check(1));
                        int px = 0, py = 0;
                        // When riding, spawn points are offset by entries 6 and 7 of the pet's
                        // body sprite from motion set 3 at the current frame.
                        if (actionFighter_.posture_ == 2)
                        {
                            Character riding = actionFighter_.GetCharacter().GetPet();
                            int rotate = riding.GetMotionType();
                            int petId = 3;
                            int petRotate = apdat_.GetRotateBody(apdat_.motionSetData_[petId].motions_[rotate][0].seb_, 1);
                            int petFrame = apdat_.GetBodyFrame(riding, petId, actionFighter_.frame_, actionFighter_.Check(1), 0);
                            int[] tmp = apdat_.resBody_.seb[petRotate].GetSprite(petFrame, 1);
                            px = tmp[6];
                            py = tmp[7];
                        }

                        // A projectile spawns on the frame where entry 1 of the body sprite
                        // becomes -10. Set 15 spawns nothing, and sets 13 and 14 fire flight data
                        // 1 or the slot 3 item's shot. Arms types 3 and 4 fire the slot 0 item's
                        // shot, pushed forward by its length_ and, for type 0 shots, by its
                        // speed_.
                        int sep = apdat_.GetEquipSeb(c, 26);
                        int before = apdat_.GetBodyFrame(c, actionSetId, AppData.ClampMin(actionFighter_.frame_ - 1, 0), actionFighter_.Check(1), actionFighter_.posture_);
                        int after = apdat_.GetBodyFrame(c, actionSetId, actionFighter_.frame_, actionFighter_.Check(1), actionFighter_.posture_);
                        if (before != after)
                        {
                            int[] sprite = apdat_.resBody_.seb[sep].GetSprite(before, 0);
                            int efc = sprite[1];
                            sprite = apdat_.resBody_.seb[sep].GetSprite(after, 0);
                            int efca = sprite[1];
                            int x = CHARA_X + sprite[6] + px;
                            int y = CHARA_Y + sprite[7] + py;
                            if (efca == -10 && efca != efc)
                            {
                                if (actionSetId == 15)
                                {
                                }
                                else if (actionSetId == 13 || actionSetId == 14)
                                {
                                    FlightData shotData = apdat_.flightData_[1];
                                    if (actionFighter_.equip_[3] != -1 && apdat_.itemData_[actionFighter_.equip_[3]].shot_ != -1)
                                    {
                                        shotData = apdat_.flightData_[apdat_.itemData_[actionFighter_.equip_[3]].shot_];
                                    }
                                    flight_.AddElement(new int[] { shotData.id_, x, y, 0, x, y });
                                }
                                else if (arms == 3 || arms == 4)
                                {
                                    ItemData item = apdat_.itemData_[actionFighter_.equip_[0]];
                                    FlightData shotData = apdat_.flightData_[item.shot_];
                                    x += item.length_;
                                    if (shotData.type_ == 0)
                                    {
                                        x += shotData.speed_;
                                    }
                                    flight_.AddElement(new int[] { shotData.id_, x, y, 0, x, y });
                                }
                            }
                        }

                        // fc is the run length: the posture's max frame plus wait_. An effect is
                        // queued when frame_ / motionSpeed_ changes to an index listed in
                        // effectFrames_. With speed 3, going from frame 5 to 6 moves the index
                        // from 1 to 2.
                        int fc = data.motionMaxFrame_[actionFighter_.posture_] + data.wait_;
                        before = AppData.ClampMin(actionFighter_.frame_ - 1, 0)
                          / data.motionSpeed_[actionFighter_.posture_];
                        after = AppData.ClampMin(actionFighter_.frame_, 0)
                          / data.motionSpeed_[actionFighter_.posture_];
                        if (before != after && after >= 0 && data.effectFrames_ != null && data.effectFrames_[actionFighter_.posture_] != null && after < data.effectFrames_[actionFighter_.posture_].Length && data.effectFrames_[actionFighter_.posture_][after].Length > 0)
                        {
                            int x = CHARA_X;
                            int y = CHARA_Y;
                            if (actionFighter_.posture_ == 2)
                            {
                                Character riding = c.GetPet();
                                int rotate = riding.GetMotionType();
                                int petId = 3;
                                sep = apdat_.GetRotateBody(apdat_.motionSetData_[petId].motions_[rotate][0].seb_, 1);
                                int petFrame = apdat_.GetBodyFrame(riding, petId, actionFighter_.frame_, actionFighter_.Check(1), 0);
                                int[] tmp = apdat_.resBody_.seb[sep].GetSprite(petFrame, 1);
                                x += tmp[6];
                                y += tmp[7];
                            }
                            // Effects shift right by the slot 0 item's length_ when one is
                            // equipped.
                            ItemData lefty = actionFighter_.GetEquip(0);
                            if (lefty != null) x += lefty.length_;
                            effect_.AddElement(new object[] { new int[] { x, y,0, apdat_.GetRotateBody(data.effectSeb_, 1), data.effectSpeed_[actionFighter_.posture_] }, data.effectFrames_[actionFighter_.posture_][after] });
                        }

                        // At the end, playback stops and frame_ resets. Flag-2 sets turn flag 1 on
                        // and switch the base to set 3 unless it is 19. Ids 9 and 10 turn flag 1
                        // on and ids 11 and 12 turn it off, both switching to set 3. The motion
                        // lists are then rebuilt.
                        if (actionFighter_.frame_ >= fc)
                        {
                            actionRun_ = false;
                            actionFighter_.frame_ = 0;
                            int to_base = -1;
                            if (setData.Check(2))
                            {
                                if (actionBaseMotions_[actionBaseIndex_] != 19)
                                {
                                    to_base = 3;
                                }
                                actionFighter_.flag_ |= 1;
                            }
                            else if (setData.id_ == 10 || setData.id_ == 9)
                            {
                                to_base = 3;
                                actionFighter_.flag_ |= 1;
                            }
                            else if (setData.id_ == 12 || setData.id_ == 11)
                            {
                                to_base = 3;
                                actionFighter_.flag_ = BitUtil.Off(actionFighter_.flag_, 1);
                            }

                            if (to_base != -1)
                            {
                                // Selects set 3 in actionBaseMotions_. If it is absent, the base
                                // index stays as it was.
                                for (int i = 0; i < actionBaseMotions_.Length; i++)
                                {
                                    if (to_base == actionBaseMotions_[i])
                                    {
                                        actionBaseIndex_ = i;
                                    }
                                }
                            }
                            this.UpdateActionMotion();
                        }

                    }
                }


                // Soft label 2 leaves the preview and restores the main labels. Label 11 toggles
                // the mode and resets actionSelect_ so it stays within the new mode's rows.
                if (apdat_.IsPushSoftLabel(2))
                {
                    state_ = STATE_MAIN;
                    mode_ = 0;
                    this.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[2]);
                }
                else if (apdat_.IsPushSoftLabel(11))
                {
                    mode_ = (mode_ + 1) % 2;
                    actionSelect_ = 0;
                }

            
            }

            return true;
        }

        /// <summary>
        /// Forces riding posture 2 when the character's pet has flag 8, and drops posture 2 back to
        /// 0 otherwise. It then stops playback, rebuilds the motion lists and refreshes render
        /// info.
        /// </summary>
        private void ChangeActionEquip()
        {
            Character c = actionFighter_.GetCharacter();
            if (c.GetPet() != null && c.GetPet().Check(8))
            {
                actionFighter_.posture_ = 2;
            }
            else if (actionFighter_.posture_ == 2)
            {
                actionFighter_.posture_ = 0;
            }
            actionRun_ = false;
            UpdateActionMotion();
            c.UpdateRenderInfo();
        }

        private void ChangeActionCharacter()
        {
            // Creates a fresh Fighter for the selected candidate. Its equip_ is mapped to
            // positions in actionEquips_, leaving -1 for items not in a list; if an item appears
            // twice, the last match wins.
            actionFighter_ = new battle.Fighter(1, actionCharas_[actionCharaIndex_]);
            actionEquipIndex_ = new int[4];
            for (int i = 0; i < actionEquipIndex_.Length; i++)
            {
                actionEquipIndex_[i] = -1;
                for (int j = 0; j < actionEquips_[i].Length; j++)
                {
                    if (actionFighter_.equip_[i] == actionEquips_[i][j])
                    {
                        actionEquipIndex_[i] = j;
                    }
                }
            }

            // Part rows are seeded from the character's head_ and equipImages_, with any negative
            // AppData.Search result clamped to position 0.
            Character c = actionFighter_.GetCharacter();
            AppData.ArrayInit(actionStructIndex_, 0);
            actionStructIndex_[0] = AppData.ClampMin(AppData.Search(actionStructList_[0], c.head_), 0);	//head
            actionStructIndex_[1] = AppData.ClampMin(AppData.Search(actionStructList_[1], c.equipImages_[0]), 0);	//img
            actionStructIndex_[2] = AppData.ClampMin(AppData.Search(actionStructList_[2], c.equipImages_[1]), 0);	//img
            // Rows 3 onward follow equipImages_[2] onward, so equipImages_ must not have more than
            // six entries for the seven part rows.
            for (int i = 2; i < c.equipImages_.Length; i++)
            {
                actionStructIndex_[i + 1] = AppData.ClampMin(AppData.Search(actionStructList_[i + 1], c.equipImages_[i]), 0);
            }
            ChangeActionEquip();
            UpdateActionMotion();
        }

        /// <summary>
        /// Rebuilds both motion lists for the fighter's current character, flag 1 and posture,
        /// keeping the previous base motion selected when it is still available.
        /// </summary>
        private void UpdateActionMotion()
        {
            Character c = actionFighter_.GetCharacter();
            int rotate = c.GetMotionType();

            // before holds the selected base set id. It is 0 on the first call, when
            // actionBaseMotions_ is still null.
            int before = actionBaseMotions_ == null ? 0 : actionBaseMotions_[actionBaseIndex_];
            java.util.Vector vec = new java.util.Vector();
            // Base motions are sets with flag 1 whose motion exists for this character and has a
            // positive max frame in the current posture.
            for (int i = 0; i < apdat_.motionSetData_.Length; i++)
            {
                MotionSetData data = apdat_.motionSetData_[i];
                if (data == null) continue;
                if (!data.Check(1)) continue;
                MotionData md = apdat_.GetMotion(c, i, actionFighter_.Check(1));
                if (md == null) continue;
                if (md.motionMaxFrame_[actionFighter_.posture_] <= 0) continue;

                vec.AddElement(new java.lang.JInteger(i));
            }
            actionBaseMotions_ = apdat_.IntegerVectorToIntAry(vec);
            // Re-selects the previous base set by id; when it is no longer listed, the index ends
            // at 0.
            bool found = false;
            for (int i = 0; i < actionBaseMotions_.Length; i++)
            {
                if (before == actionBaseMotions_[i])
                {
                    actionBaseIndex_ = i;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                actionBaseIndex_ = 3;
            }
            for (int i = 0; i < actionBaseMotions_.Length; i++)
            {
                if (before == actionBaseMotions_[i])
                {
                    actionBaseIndex_ = i;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                actionBaseIndex_ = 0;
            }

            for (int i = 0; i < actionBaseMotions_.Length; i++)
            {
                if (before == actionBaseMotions_[i])
                {
                    actionBaseIndex_ = i;
                    found = true;
                    break;
                }
            }


            // Action motions are sets without flag 1. Ids 9 and 10 are offered only while flag 1
            // is off, and 11 and 12 only while it is on. 10 and 12 require CheckBackArms to be
            // true, and 9 and 11 require it false.
            vec = new java.util.Vector();
            for (int i = 0; i < apdat_.motionSetData_.Length; i++)
            {
                MotionSetData data = apdat_.motionSetData_[i];
                if (data == null) continue;
                if (data.Check(1)) continue;
                if (i == 10)
                {
                    if (actionFighter_.Check(1) || !c.CheckBackArms()) continue;
                }
                if (i == 9)
                {
                    if (actionFighter_.Check(1) || c.CheckBackArms()) continue;
                }
                if (i == 12)
                {
                    if (!actionFighter_.Check(1) || !c.CheckBackArms()) continue;
                }
                if (i == 11)
                {
                    if (!actionFighter_.Check(1) || c.CheckBackArms()) continue;
                }

                MotionData md = apdat_.GetMotion(c, i, actionFighter_.Check(1));
                if (md == null) continue;
                if (md.motionMaxFrame_[actionFighter_.posture_] <= 0) continue;

                vec.AddElement(new java.lang.JInteger(i));
            }
            actionActionMotions_ = apdat_.IntegerVectorToIntAry(vec);
            // The action index is kept but clamped to the new list's last position.
            actionActionIndex_ = AppData.ClampMax(actionActionIndex_, actionActionMotions_.Length - 1);
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            string[][] _data = this.GetText();

            // Clears the whole game area to black before any screen draws.
            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

            if(state_ == STATE_MAIN){
                int n = (view_.GetGameHeight() - 14) / 14;
                // Registers a touch scrollbar on the right edge for type 262144 (scrollValue_),
                // passing the last row index, the visible row count less one, and type 131072 as
                // options.
                GameView.AddTouch(
                    g,
                    12,
                    view_.GetGameWidth() - 10 + 2, 1, 3, view_.GetGameHeight() - 14 - 2,
                    262144,
                    TouchOption.Create(new int[]{
                        GetText().Length - 1,
                        n - 1,
                        131072
                    })
                );
                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                // Draws rows from scrollValue_ with labels at x 20 and values at x 120. Each row
                // is a touch target valued 131072 OR the row index; the touch value methods mask
                // that index off to recover the type.
                for (int i = 0; i < n; i++)
                {
                    int j = scrollValue_ + i;
                    if (j < _data.Length)
                    {
                        g.DrawString(_data[j][0], 20, 10 + i * 14);
                        g.DrawString(_data[j][1], 120, 10 + i * 14);
                        if (select_ == j) g.DrawString("○", 5, 10 + i * 14);
                        GameView.AddTouch(g, 11, 0, 10 + i * 14 - 2, view_.GetGameWidth(), 16, 131072 | j);
                        // Matched by label text, so renaming the balloon row label would stop its
                        // sample balloon from drawing.
                        if (_data[j][0].Equals("ﾌｷﾀﾞｼ確認"))
                        {
                            apdat_.DrawFukidashiOrigin(g, 188, 10 + i * 14 + 17, fukidashi_, 0);
                            apdat_.DrawFukidashi(g, 188, 10 + i * 14, fukidashi_, 0);
                        }
                    }
                }
                // Post-decrement: the text shows while wait_ was positive, so ShowText's 20 lasts
                // 20 draws.
                if (wait_-- > 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
                    g.DrawString(text_, 2, view_.GetGameHeight() - 14, 17);

                }

            }else if(state_ == STATE_CHARA && !MyConfig.DEBUGWINDOW_LITE){
                int color = color_;
                // Character screen: draws the selected character's name and four poses from sebs 3
                // to 6 side by side.
                frame_ = (frame_ + 1) % int.MaxValue;
                int c = charaList_[chara_];

                g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                g.DrawString("キャラ  << " + StringUtil.FormatString(java.lang.JString.ValueOf(chara_), 2) + " >>",
                    20, 10
                );

                Character chara = apdat_.characters_[c];
                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                g.DrawString(chara.name_,
                    20, 24
                );

                DrawHuman(g, 0, 0, 3, frame_, chara.id_);
                DrawHuman(g, 1, 0, 4, frame_, chara.id_);
                DrawHuman(g, 2, 0, 5, frame_, chara.id_);
                DrawHuman(g, 3, 0, 6, frame_, chara.id_);




            }else if(state_ == STATE_BODY  && !MyConfig.DEBUGWINDOW_LITE){
                frame_ = (frame_ + 1) % int.MaxValue;

                g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                // The header shows the 1-based head position out of headList_.Length, then that
                // head's image id.
                g.DrawString("頭  << " + StringUtil.FormatString(java.lang.JString.ValueOf(headIndex_ + 1), 2) + "/" + headList_.Length + " >>",
                    20, 6
                );
                g.DrawString("ID[ " + StringUtil.FormatString(java.lang.JString.ValueOf(headList_[headIndex_][0]), 3) + " ]",
                    130, 6
                );

                // Bodies are drawn eight per row at 29 by 45 pixel spacing. A body is hidden only
                // when both it and the head have a known gender and the two differ.
                int gender = headList_[headIndex_][1];
                int x = 0, y = 0;
                for (int i = 0; i < bodyList_.Length; i++)
                {
                    int bodyGender = bodyList_[i][1];
                    if (gender != -1 && bodyGender != -1 && gender != bodyGender) continue;
                    DrawHuman(g, 15 + x * 29, 60 + 45 * y, 5, 0, bodyList_[i][0], headList_[headIndex_][0]);

                    // Labels each body with code - 40, so the body from slot 50 shows as 0.
                    apdat_.DrawNumImage(g, 39, bodyList_[i][0] - 40, 15 + x * 29, 60 + 45 * y + 1, 0, 2);

                    x++;
                    if (x == 8)
                    {
                        y++;
                        x = 0;
                    }
                }


            }else if(state_ == STATE_ACTION  && !MyConfig.DEBUGWINDOW_LITE){
                // Draws the preview backdrop bands behind the fighter.
                g.SetColor(149, 245, 255);
                g.FillRect(0, 180, 240, 40);
                g.SetColor(236, 222, 133);
                g.FillRect(0, 220, 240, 20);
                g.SetColor(225, 197, 64);
                g.FillRect(0, 220, 240, 2);

                Character c = actionFighter_.GetCharacter();
                int rotate = c.GetMotionType();
                int posture = actionFighter_.Check(1) ? 1 : 0;
                int sep = apdat_.GetEquipSeb(c, 26);
                int frame = actionFighter_.frame_;
                // The base motion draws unless an action is playing.
                int setId = actionBaseMotions_[actionBaseIndex_];
                if (actionRun_) setId = actionActionMotions_[actionActionIndex_];

                MotionSetData setData = apdat_.motionSetData_[setId];
                MotionData data = setData.motions_[rotate][posture];

                frame = apdat_.GetBodyFrame(c, setData.id_, frame, actionFighter_.Check(1), actionFighter_.posture_);

                int px = CHARA_X, py = CHARA_Y;
                // When riding, the pet uses motion set 0, 1, 2, 5 or 6 when the current set is one
                // of those, else set 3. Its position, sprite set, frame and id go into the
                // fighter's pet_ for DrawHuman, and the rider moves by the pet sprite's entries 6
                // and 7.
                if(actionFighter_.posture_ == 2){
                    Character riding = actionFighter_.GetCharacter().GetPet();
                    int rt = riding.GetMotionType();
                    int sid = 3;
                    if(setId == 0){
                        sid = 0;
                    }
                    if(setId == 5 || setId == 6|| setId == 1 || setId == 2){
                        sid = setId;
                    }
                    int petId = apdat_.GetRotateBody(apdat_.motionSetData_[sid].motions_[rt][0].seb_, 1);
                    int petFrame = apdat_.GetBodyFrame(riding, sid, actionFighter_.frame_, actionFighter_.Check(1), 0);
                    actionFighter_.pet_[0] = px;
                    actionFighter_.pet_[1] = py;
                    actionFighter_.pet_[2] = petId;
                    actionFighter_.pet_[3] = petFrame;
                    actionFighter_.pet_[4] = riding.id_;

                    int[] tmp = apdat_.resBody_.seb[petId].GetSprite(petFrame, 1);
                    px += tmp[6];
                    py += tmp[7];

                }

                apdat_.DrawHuman(g,
                    px, py, sep, frame, c.id_, 0, -1, -1, actionFighter_.pet_
                );
                // Projectiles of flight type 1 or 5 alternate two frames by age; other types use
                // frame 0.
                for (int i = 0; i < flight_.Size(); i++)
                {
                    int[] objs = (int[])flight_.ElementAt(i);
                    FlightData flightData = apdat_.flightData_[objs[0]];
                    frame = 0;
                    if (flightData.type_ == 1 || flightData.type_ == 5)
                    {
                        frame = objs[3] % 2;
                    }

                    int[][] spr = apdat_.resFlight_.seb[flightData.sebR_].GetSprites(frame);
                    for (int j = 0; j < spr.Length; j++)
                    {
                        apdat_.DrawSebImage(g, objs[1], objs[2], spr[j], apdat_.resFlight_.img[flightData.image_]);
                    }
                }

                // Each effect draws frame-table entry tick / speed and is removed once that passes
                // the table's end. With speed 2 and a 3-entry table, an effect lasts 6 draws.
                // Effects advance here in Draw, not in Update.
                for (int i = effect_.Size() - 1; i >= 0; i--)
                {
                    object[] objs = (object[])effect_.ElementAt(i);
                    int[] efx = (int[])objs[0];
                    int[] eft = (int[])objs[1];
                    apdat_.resBody_.DrawSeb(g, efx[0], efx[1], efx[3], eft[efx[2] / efx[4]]);
                    efx[2]++;
                    if (efx[2] / efx[4] >= eft.Length) effect_.RemoveElementAt(i);
                }


                if (mode_ == 0)
                {
                    // Nine row names in the order Update handles actionSelect_. The last row is
                    // drawn 4 pixels lower, with a play hint 20 pixels below it.
                    string[] s = {"キャラ","　武器","　頭","　胴","　特殊","抜刀","姿勢","基本ﾓｰｼｮﾝ","再生ﾓｰｼｮﾝ"};
                    for (int i = 0; i < 9; i++)
                    {
                        int y = 6 + i * 16;
                        if(i == 8) y += 4;
                        if (i == actionSelect_)
                        {
                            g.SetColor(0,60,90);
                            g.FillRectPoint(
                              19, y-1,
                              240, y + 12 + 1);
                        }
                        g.SetColor(60, 160, 255);
                        g.DrawString(s[i], 20, y);
                        g.SetColor(255, 255, 255);
                        if (i == 0)
                        {
                            g.DrawString((actionCharaIndex_ + 1) + "/" + actionCharas_.Length, 100, y,
                              2
                            );
                            g.DrawString(apdat_.characters_[actionCharas_[actionCharaIndex_]].name_, 180, y, 
                              2
                            );

                        }
                        else if (i < 5)
                        {
                            int index = i-1;
                            // Shows the slot position 1-based, so the empty choice reads 0.
                            g.DrawString((actionEquipIndex_[index] + 1) + "/" + actionEquips_[index].Length, 100, y,
                              2
                            );
                            g.DrawString(actionEquipIndex_[index] == -1 ? "----" : apdat_.itemData_[actionEquips_[index][actionEquipIndex_[index]]].name_, 180, y,
                              2
                            );
                        }
                        else if (i == 5)
                        {
                            g.DrawString(actionFighter_.Check(1) ? "○" : "×", 180, y,
                              2
                            );
                        }
                        else if (i == 6)
                        {
                            string[] postureNames = { "立ち", "座り", "騎乗" };
                            g.DrawString(postureNames[actionFighter_.posture_], 180, y,
                              2
                            );
                        }
                        else if (i == 7)
                        {
                            g.DrawString((actionBaseIndex_ + 1) + "/" + actionBaseMotions_.Length, 100, y,
                              2
                            );
                            g.DrawString(apdat_.motionSetData_[actionBaseMotions_[actionBaseIndex_]].name_, 180, y,
                              2
                            );
                        }
                        else if (i == 8)
                        {
                            g.DrawString((actionActionIndex_ + 1) + "/" + actionActionMotions_.Length, 100, y,
                              2
                            );
                            g.DrawString(apdat_.motionSetData_[actionActionMotions_[actionActionIndex_]].name_, 180, y,
                              2
                            );
                            g.DrawString("決定キーで再生", 120, y+20,
                              2
                            );
                        }
                        if (i == actionSelect_) g.DrawString("○", 5, y);
                    }
                }
                else
                {
                    // Mode 1 row names: head, body, feet, then numbered extras, one per
                    // actionStructList_ row.
                    int max = actionStructList_.Length;
                    string[] s = new string[max];
                    s[0] = "頭";
                    s[1] = "体";
                    s[2] = "足";
                    for (int i = 3; i < s.Length; i++)
                    {
                        s[i] = "追加"+(i-2);
                    }

                    for (int i = 0; i < max; i++)
                    {
                        int y = 6 + i * 16;
                        if (i == actionSelect_)
                        {
                            g.SetColor(0, 60, 90);
                            g.FillRectPoint(
                              19, y - 1,
                              240, y + 12 + 1);
                        }
                        g.SetColor(60, 160, 255);
                        g.DrawString(s[i], 20, y);
                        g.SetColor(255, 255, 255);
                        g.DrawString((actionStructIndex_[i] + 1) + "/" + actionStructList_[i].Length, 100, y,
                          2
                        );
                        // The head row shows the raw image id. Other rows show the equip image
                        // tag_, or dashes for -1.
                        if (i > 0)
                        {
                            g.DrawString(actionStructList_[i][actionStructIndex_[i]] == -1 ? "----" : apdat_.equipImageData_[actionStructList_[i][actionStructIndex_[i]]].tag_, 180, y,
                              2
                            );
                        }
                        else
                        {
                            g.DrawString(actionStructList_[i][actionStructIndex_[i]], 180, y,
                              2
                            );
                        }
                        if (i == actionSelect_) g.DrawString("○", 5, y);

                    }
                }

            }
        }

        /// <summary>
        /// Grid variant: places a character at 29-pixel columns and 32-pixel rows from (15, 70),
        /// mapping the frame counter through GetBodyFrame for the seb.
        /// </summary>
        public void DrawHuman(Graphics g, int xi, int yi, int seb, int frame, int chara)
        {
            apdat_.DrawHuman(g, 15 + xi * 29, 70 + 32 * yi, seb, apdat_.GetBodyFrame(seb, frame), chara, 0, -1, -1);
        }
        /// <summary>
        /// Draws a sprite set with a chosen head and body. Sprite image 0 takes the head image, and
        /// ids 10 and up take body image 10 + body, or body itself from 100 up. Negative ids and
        /// ids 1 to 9 are skipped.
        /// </summary>
        public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, int body, int head)
        {
            ResourceManager rm;

            rm = apdat_.resBody_;

            int[][] sprites = rm.seb[sebId].GetSprites(frame);
            for (int i = 0; i < sprites.Length; i++)
            {
                int[] spr = sprites[i];
                Image[] img = rm.img;
                int _w = spr[2];
                int _h = spr[3];
                int imgId = spr[1];
                if (imgId < 0) continue;
                if (imgId == 0)
                {
                    img = apdat_.resHead_.img;
                    imgId = head;
                }
                else if (imgId >= 10)
                {
                    imgId = body;
                    if (body < 100)
                    {
                        imgId = 10 + body;
                    }
                    else
                    {
                        imgId = body;
                    }
                }
                else
                {
                    continue;
                }
                g.DrawImage(img[imgId], (int)(x + spr[6]), (int)(y + spr[7]), _w, _h, spr[4], spr[5]);
            }
        }
        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        /// <summary>
        /// Restores each character's equip_ from the Init backup, undoing preview equipment
        /// choices, then clears popup messages. Only equip_ is restored; head_ and equipImages_
        /// changed in mode 1 stay changed.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
                if (apdat_.characters_[i] == null) continue;
                Character c = apdat_.characters_[i];
                java.lang.JSystem.Arraycopy(charaEquipBackup_[i], 0, c.equip_, 0, c.equip_.Length);
            }
            apdat_.ClearPopupMessages();
            return true;
        }

        public override bool CheckMainWindow()
        {
            return false;
        }

        /// <summary>
        /// Sets the message flashed at the bottom of the main list for the next 20 draws.
        /// </summary>
        void ShowText(String str)
        {
            text_ = str;
            wait_ = 20;

        }


        /// <summary>
        /// Masks off the low 16 bits, which carry the row index from touch registrations. Type
        /// 131072 returns select_, 262144 returns scrollValue_, and other types go to the base
        /// class.
        /// </summary>
        public override int GetTouchValue(int type, int index)
        {
            type &= unchecked((int)0xFFFF0000);
            switch (type)
            {
                case 131072:
                    return select_;
                case 262144:
                    return scrollValue_;
            }
            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// Uses the same masking as GetTouchValue: 131072 sets select_, 262144 sets scrollValue_,
        /// and other types go to the base class.
        /// </summary>
        public override void SetTouchValue(int type, int value)
        {
            type &= unchecked((int)0xFFFF0000);
            switch (type)
            {
                case 131072:
                    select_ = value;
                    break;
                case 262144:
                    scrollValue_ = value;
                    break;
                default:
                    base.SetTouchValue(type, value);
                    break;

            }
        }

        /// <summary>
        /// One entry for the talk row. text_ is passed to MakeTalkForm and key_ is the wording used
        /// for deduplication. chara_ is the speaker index or -1, and data_ marks entries copied
        /// from AppData.talks_.
        /// </summary>
        class TalkObject
        {
            public bool data_;
            public string text_;
            public string arg_;
            public string key_;
            public int chara_ = -1;
        }
    }
}
