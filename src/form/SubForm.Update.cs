using form;
using game;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.sound;
using bririlin.unity.ui;
using bririlin.unity.util;
using System;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		//-----------------------------------------------------------------------
		public override bool Update()
		{
			base.Update();
			FormManager formMan = FormManager.GetInstance();
			this.untilActiveHide_ = false;
			
			if (wait_ > 0)
			{
				formMan_.DrawAllForms();
				wait_--;
				if (wait_ > 0)
				{
					return true;
				}
			}

			int num = 0;
			if (this.canvas_.CheckKeyState(131072))
			{
				num++;
			}
			if (this.canvas_.CheckKeyState(524288))
			{
				num++;
			}
			if (this.canvas_.CheckKeyState(65536))
			{
				num++;
			}
			if (this.canvas_.CheckKeyState(262144))
			{
				num++;
			}
			if (num > 1)
			{
				this.canvas_.ClearKeyBuffer();
			}
			this.loopCounter_ = (this.loopCounter_ + 1) % 2147483647;
			if (this.jingle_ != -1)
			{
				this.apdat_.PlayJingle(this.jingle_);
			}
			this.jingle_ = -1;
			this.apdat_.resCom_.seb[10].Frame();
			this.apdat_.resCom_.seb[11].Frame();
			if (this.type_ == 1 || this.type_ == 15 || SubForm.TYPE_DIALOG2 == this.type_)
			{
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.select_ = (this.select_ + 1) % this.selectButtons_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.select_ = (this.select_ - 1 + this.selectButtons_.Length) % this.selectButtons_.Length;
				}
				else if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
				{
					this.result_ = this.select_;
					formMan.Pop();
					if (this.type_ == 15 && this.result_ == 0)
					{
						if (MyFormBase.Jp())
						{
							Canvas.OpenBrowser("http://www.gamesite.example/android/faq.html#licence");
						}
						else
						{
							Canvas.OpenBrowser("http://www.gamesite.example/android/en/faq.html#licence");
						}
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					formMan.Pop();
				}
			}
			else if (2 == this.type_)
			{
				int x = this.x_ + 81;
				int y = this.y_;
				int[] array = this.FrameMenu();
				if (array != null)
				{
					int num2 = array[0];
					int num3 = array[1];
					if (11 == num2)
					{
						base.Push(new SubForm(17));
					}
					else if (12 == num2)
					{
						return base.Push(this.MakeSubMenu(5, x, y, this.select_));
					}
					else if (16 == num2)
					{
						this.apdat_.frmGame_.ChangeState(7);
						return base.Pop();
					}
					else if (18 == num2)
					{
						base.Push(new SubForm(29));
					}
					else if (19 == num2)
					{
						if (-1 != this.apdat_.save_.ints[25])
						{
							data.ItemData itemData = this.apdat_.itemData_[this.apdat_.save_.ints[25]];
							this.apdat_.ExecEvent(154, itemData.name_+"\t"+this.apdat_.save_.ints[26] * 100 / itemData.labTimeMax_);
						}
						else
						{
							base.Push(new SubForm(32));
						}
					} 
					else if (25 == num2)
					{
						SubForm subForm = new SubForm(33);
						base.Push(subForm);
					}
					else if (10 == num2)
					{
						return base.Push(this.MakeSubMenu(3, x, y, this.select_));
					}
					else if (0 == num2)
					{
						return base.Push(this.MakeSubMenu(4, x, y, this.select_));
					}
					
					return this.apdat_.RemoveAllMenuForms();
				}
				else if (this.apdat_.IsPushSoftLabel(3))
				{
					base.Push(new SubForm(10));
					return this.apdat_.RemoveAllMenuForms();
				}
			}
			else if (3 == this.type_)
			{
				int[] array2 = this.FrameMenu();
				if (array2 != null)
				{
					int num4 = array2[0];
					int num5 = array2[1];
					if (20 == num4)
					{
						base.Push(new SubForm(SubForm.TYPE_MATERIAL));
					}
					else if (21 == num4)
					{
						base.Push(new SubForm(SubForm.TYPE_VILLAGE));
					}
					else if (23 == num4)
					{
						base.Push(new SubForm(SubForm.TYPE_FACILITY_GROUP_LIST));
					}
					else if (24 == num4)
					{
						base.Push(new SubForm(SubForm.TYPE_REPORT));
					}
					else if (num4 == 35 && num5 == 1)
					{
                        base.Push(new SubForm(SubForm.TYPE_ANIMAL));
					}
					return this.apdat_.RemoveAllMenuForms();
				}
			}
			else if (5 == this.type_)
			{
				int[] array3 = this.FrameMenu();
				if (array3 != null)
				{
					int num6 = array3[0];
					int num7 = array3[1];
					if (1 == num7)
					{
						if (15 == num6)
						{
							SubForm subForm2 = new SubForm(22);
							subForm2.arg1_ = 15;
							base.Push(subForm2);
						}
						else if (14 == num6)
						{
							SubForm subForm3 = new SubForm(22);
							subForm3.arg1_ = 14;
							base.Push(subForm3);
						}
						else if (17 == num6)
						{
							SubForm subForm4 = new SubForm(28);
							base.Push(subForm4);
						}
						else if (13 == num6)
						{
							SubForm subForm5 = new SubForm(22);
							subForm5.arg1_ = 13;
							base.Push(subForm5);
						}
						return this.apdat_.RemoveAllMenuForms();
					}
				}
			} 
			else if (4 == this.type_)
			{
				if (null != this.dialog_)
				{
					if (this.dialog_.result_ == 0)
					{
						if (99 == this.dialog_.dialogId_)
						{
							this.dialog_ = null;
							Canvas.OpenBrowser(GameDefines.URL_SITE);
						}
						else if (100 == this.dialog_.dialogId_)
						{
							this.dialog_ = null;
							return formMan_.ChangeCurrentForm(this.apdat_.frmTitle_, false);
						}							
						else
						{
							return this.formMan_.RemoveAllForms();
						}
					}
					this.dialog_ = null;
				}
				int[] array4 = this.FrameMenu();
				if (array4 != null)
				{
					int num8 = array4[0];
					int num9 = array4[1];
					if (1 == num8)
					{
						base.Push(new SubForm(10));
					}
					else if (2 == num8)
					{
						base.Push(new SubForm(8));
					}
					else if (3 == num8)
					{
						base.Push(new SubForm(9));
					}
					else if (4 == num8)
					{
						if (Config.TRIAL_VERSION)
						{
							return base.Push(MakeTalkForm(0, "ハイスコアは<br>正式版でご利用頂けます!!", null));
						}
						base.Push(new RankForm());
					}
					else if (5 == num8)
					{
						if (GameDefines.B_NeedCallSDKQuit)
						{
							TalkingDataGA.DoSDKCallQuit();
							return true;
						}
						this.dialog_ = MakeDialog("ゲームを終了します", SubForm.BUTTONSTR_HAI_IIE, 1);
						return base.Push(this.dialog_);
					}
					else if (9 == num8)
					{
						this.dialog_ = MakeDialog(MyFormBase.En() ? "Return to the title screen without saving?" : "ゲームを保存せず\nタイトルへ戻りますか？", SubForm.BUTTONSTR_HAI_IIE, 1);
						this.dialog_.dialogId_ = 100; 
						return base.Push(this.dialog_);
					}
					return this.apdat_.RemoveAllMenuForms();
				}
				else if (this.apdat_.IsPushSoftLabel(5))
				{
					Canvas.OpenBrowser(GameDefines.URL_SITE);
					return true;
				}
			}
			else if (16 == this.type_)
			{
				if (null != this.dialog_)
				{
					if (this.dialog_.result_ == 0)
					{
						return base.Pop();
					}
					this.dialog_ = null;
				}
				int[] array5 = this.FrameMenu();
				if (array5 != null)
				{
					int num10 = array5[0];
					int num11 = array5[1];
					if (6 == num10)
					{
						this.result_ = 0;
						return base.Pop();
					}
					if (7 == num10)
					{
						this.result_ = 1;
						this.dialog_ = MakeDialog("今のセーブデータに\n上書きされます", SubForm.BUTTONSTR_HAI_IIE, 1);
						return base.Push(this.dialog_);
					}
					if (8 == num10)
					{
						this.result_ = 2;
						this.dialog_ = MakeDialog("今のセーブデータは\n消えてしまいます", SubForm.BUTTONSTR_HAI_IIE, 1);
						return base.Push(this.dialog_);
					}
				}
			} 
			else if (6 == this.type_)
			{
				if (null != this.dialog_ && this.dialog_.result_ == 0)
				{
					this.apdat_.frmAction_.Retire();
					return this.apdat_.RemoveAllMenuForms();
				}
				int[] array6 = this.FrameMenu();
				if (array6 != null)
				{
					int num12 = array6[0];
					int num13 = array6[1];
					if (2 == num12)
					{
						base.Push(new SubForm(8));
					}
					else if (3 == num12)
					{
						base.Push(new SubForm(9));
					}
					else if (22 == num12 && num13 == 1)
					{
						return this.Push("戦場から退却します", SubForm.BUTTONSTR_HAI_IIE);
					}
					return this.apdat_.RemoveAllMenuForms();
				}
			}
			else if (0 == this.type_)
			{
				this.frame_++;
				if (this.mode_ == 1)
				{
					if (4 == this.talkType_ && 1 == this.frame_)
					{
						this.apdat_.PlaySe(17);
					}
					if (4 == this.talkType_ && this.frame_ / 2 >= this.apdat_.resCom_.seb[5].GetMaxFrame() + 2)
					{
						return base.Pop();
					}
					return true;
				}
				else
				{
					if (1 == this.talkType_ && 1 == this.frame_)
					{
						this.apdat_.PlaySe(17);
					}
					bool flag = true;
					if (1 == this.talkType_ && this.loopCounter_ < 2)
					{
						flag = false;
					}
					if (flag)
					{
						this.textLay_.Frame();
					}
					this.apdat_.resCom_.seb[48].Frame();
					if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
					{
						if (this.textLay_.IsEnd())
						{
							this.textIdx_++;
							if (this.textIdx_ < this.textAry_.Length)
							{
								this.textLay_.SetText(this.textAry_[this.textIdx_]);
							}
							else if (-1 == this.nextIndex_)
							{
								if (4 == this.talkType_)
								{
									this.mode_ = 1;
									this.frame_ = 0;
								}
								else
								{
									return base.Pop();
								}
							}
							else
							{
								string text = main.AppData.talks_[this.nextIndex_];
								if (this.talkArg_ != null)
								{
									text = this.apdat_.Replace(text, this.talkArg_);
								}
								string[] array7 = StringUtil.Split(text, "\t");
								int num14 = java.lang.JInteger.ParseInt(array7[0]);
								int num15 = 0;
								if (-1 == num14)
								{
									num14 = this.apdat_.save_.ints[13];
								}
								if (-1 == num14)
								{
									num14 = 0;
									num15 = 0;
								}
								this.humanCharaIndex_ = num14;
								this.nextIndex_ = java.lang.JInteger.ParseInt(array7[2]);
								this.textAry_ = new string[array7.Length - 3];
								java.lang.JSystem.Arraycopy(array7, 3, this.textAry_, 0, array7.Length - 3);
								this.textIdx_ = 0;
								this.textLay_.SetText(this.textAry_[this.textIdx_]);
							}
						}
						else
						{
							this.textLay_.Flush();
						}
					}
				}
			}
			else if (7 == this.type_)
			{
				if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
				{
					this.frame_ = 17;
				}
				if (this.frame_ >= 17)
				{
					this.apdat_.resCom_.seb[48].Frame();
					if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
					{
						this.page_++;
						if (this.page_ < this.eventIds_.Length)
						{
							try
							{
								this.SetEvent(this.page_);
							}
							catch (Exception ex)
							{
								if (Config.PRINT)
								{
									Log.Info(ex);
								}
								return base.Pop();
							}
						}
						else
						{
							return base.Pop();
						}
					}
				}
			}
			else if (8 == this.type_)
			{
				this.frame_ = (this.frame_ + 1) % 20;
				if (this.canvas_.CheckKeyRepeat(131072))
				{
					this.select_ = (this.select_ - 1 + SubForm.CONFIG_NAMES.Length) % SubForm.CONFIG_NAMES.Length;
				}
				if (this.canvas_.CheckKeyRepeat(524288))
				{
					this.select_ = (this.select_ + 1) % SubForm.CONFIG_NAMES.Length;
				}
				int touchValue = this.GetTouchValue(SubForm.CONFIG_VALUES[this.select_], 0);
				if (SubForm.CONFIG_VALUE_REVERSE[this.select_])
				{
					touchValue = (touchValue + 1) % 2;
				}
				if (this.select_ == SubForm.CONFIG_ORIENTATION)
				{
					if (-1 == touchValue)
					{
						touchValue = 0;
					}
					else
					{
						touchValue = 1;
					}
				}
				int num16 = touchValue;
				if (this.select_ != SubForm.CONFIG_SPEED || 0 != this.apdat_.sysSave_.ints[11])
				{
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						touchValue = (touchValue - 1 + SubForm.CONFIG_VALUE_MAX[this.select_]) % SubForm.CONFIG_VALUE_MAX[this.select_];
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						touchValue = (touchValue + 1) % SubForm.CONFIG_VALUE_MAX[this.select_];
					}
				}
				if (num16 != touchValue)
				{
					if (SubForm.CONFIG_VALUE_REVERSE[this.select_])
					{
						touchValue = (touchValue + 1) % 2;
					}
					if (this.select_ == SubForm.CONFIG_ORIENTATION)
					{
						if (0 == touchValue)
						{
							touchValue = -1;
						}
						else
						{
							touchValue = this.app_.GetOrientation();
						}
					}
					this.SetTouchValue(SubForm.CONFIG_VALUES[this.select_], touchValue);
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					try
					{
						this.apdat_.SaveSystem();
					}
					catch (Exception ex2)
					{
						if (Config.PRINT)
						{
							Log.Info(ex2);
						}
					}
					return base.Pop();
				}
			}
			else if (9 == this.type_)
			{
				this.frame_ = (this.frame_ + 1) % 20;
				this.frame2_ = (this.frame2_ + 1) % 2147483647;
				int num17 = this.page_;
				if (this.canvas_.CheckKeyPulse(1048576) || this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1) % this.apdat_.manualTexts_.Length;
				}
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.apdat_.manualTexts_.Length) % this.apdat_.manualTexts_.Length;
				}
				if (num17 != this.page_)
				{
					this.textLay_.SetText(this.apdat_.manualTexts_[this.page_]);
					this.textLay_.Flush();
				}
				if (this.apdat_.IsPushSoftLabel(2, 1048576))
				{
					return base.Pop();
				}
			}
			else if (10 == this.type_)
			{
				if (0 == this.saveState_)
				{
					this.saveState_ = 1;
				}
				else if (1 == this.saveState_)
				{
					try
					{
						this.apdat_.SaveGame();
						this.text_ = "ゲームセーブ完了";
					}
					catch (Exception ex3)
					{
						if (Config.PRINT)
						{
							Log.Info(ex3);
						}
						this.text_ = string.Concat(new object[]
						                           {
							"セーブに失敗しました【",
							this.apdat_.saveLine_,
							"】",
							ex3
						});
					}
					this.saveState_ = 2;
				}
				else if (2 == this.saveState_ && this.apdat_.IsPushSoftLabel(2, 1048576))
				{
					return base.Pop();
				}
			}
			else if (11 == this.type_)
			{
				this.frame_ = (this.frame_ + 1) % 20;
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.pagesNum_) % this.pagesNum_;
				}
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.pagesNum_) % this.pagesNum_;
				}
				if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
				{
					this.page_++;
					if (this.page_ >= this.pagesNum_)
					{
						return base.Pop();
					}
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
			}
			else if (12 == this.type_)
			{
				this.value1_--;
				if (this.value1_ <= 0)
				{
					return base.Pop();
				}
			}
			else if (13 == this.type_)
			{
				if (this.select_ < SubForm.POINT_PAGE[this.page_])
				{
					this.edEffectPoints_[this.select_] = main.AppData.ClampMax(this.edEffectPoints_[this.select_] + SubForm.POINT_ADD[this.select_], this.edPoints_[this.select_]);
					if (this.edEffectPoints_[this.select_] >= this.edPoints_[this.select_] || this.canvas_.CheckKeyPulse(1048576))
					{
						this.edEffectPoints_[this.select_] = this.edPoints_[this.select_];
						this.select_++;
					}
				}
				else if (this.canvas_.CheckKeyPulse(1048576))
				{
					this.page_++;
					if (this.page_ >= 2)
					{
						int id = 103;
						if (this.apdat_.sysSave_.lngs[0] < this.edPoints_[10])
						{
							this.apdat_.sysSave_.lngs[0] = this.edPoints_[10];
							this.apdat_.sysSave_.strs[0] = this.apdat_.save_.strs[0];
							id = 102;
						}
						this.apdat_.ExecEvent(id, this.apdat_.save_.strs[0] + "\t" + main.AppData.CommaSeparate(this.edPoints_[10]), null);
						for (int i = 0; i < this.apdat_.chipModels_.Length; i++)
						{
							data.ChipModel chipModel = this.apdat_.chipModels_[i];
							if (chipModel != null && chipModel.type_ == 7 && chipModel.state_ == 1)
							{
								this.apdat_.takeChips_[i] = true;
							}
						}
						for (int j = 0; j < this.apdat_.characters_.Length; j++)
						{
							data.Character character = this.apdat_.characters_[j];
							if (character.CheckVillage() && character.type_ != 3)
							{
								this.apdat_.takeCharas_[j] = true;
							}
						}
						this.apdat_.SaveTakeData();
						this.apdat_.ExecEvent(104, null, null);
						return base.Pop();
					}
				}
			}
			else if (17 == this.type_)
			{
				this.formMan_.DrawAllForms();
				if (this.frame_ >= 3)
				{
					int num18 = 5;
					if (this.buildList_[this.buildCategory_].Length - 1 > num18)
					{
						num18 = this.buildList_[this.buildCategory_].Length - 1;
					}
					if (num18 % 2 == 0)
					{
						num18++;
					}
					int num19 = this.buildCategory_;
					int num20 = this.select_;
					int num21 = 0;
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						if (this.select_ - 2 >= 0)
						{
							this.select_ -= 2;
						}
						else
						{
							int num22 = this.select_ % 2;
							this.select_ = num18;
							if (this.select_ % 2 != num22)
							{
								this.select_ = this.select_ - 1;
								this.select_ = main.AppData.ClampMin(this.select_, 0);
							}
						}
					}
					if (this.canvas_.CheckKeyRepeat(524288))
					{
						if (this.select_ + 2 <= num18)
						{
							this.select_ += 2;
						}
						else
						{
							int num23 = this.select_ % 2;
							this.select_ = 0;
							if (this.select_ % 2 != num23)
							{
								this.select_ = this.select_ + 1;
								this.select_ = main.AppData.ClampMax(this.select_, num18);
							}
						}
					}
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						if (this.select_ % 2 == 1)
						{
							this.select_--;
						}
						else
						{
							num21 = -1;
						}
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						if (this.select_ % 2 == 0)
						{
							this.select_++;
						}
						else
						{
							num21 = 1;
						}
					}
					if (num21 != 0)
					{
						this.buildCategory_ = (this.buildCategory_ + num21 + 3) % 3;
						this.scrollValue_ = 0;
						this.select_ = 0;
						if (num21 == -1)
						{
							this.select_++;
						}
					}
					if (num19 != this.buildCategory_ || num20 != this.select_)
					{
						if (this.select_ < this.buildList_[this.buildCategory_].Length && this.buildList_[this.buildCategory_][this.select_][0] >= 0 && this.apdat_.chipModels_[this.buildList_[this.buildCategory_][this.select_][1]].Check(64))
						{
							this.SetSoftLabel(main.AppData.softLabels_[7], main.AppData.softLabels_[configData_[this.type_][1]], null, null);
						}
						else
						{
							this.SetSoftLabel(main.AppData.softLabels_[configData_[this.type_][0]], main.AppData.softLabels_[configData_[this.type_][1]], null, null);
						}
					}
					int num24 = this.select_ / 2;
					if (num24 >= this.scrollValue_ + 3)
					{
						this.scrollValue_ = num24 - 2;
					}
					if (num24 < this.scrollValue_)
					{
						this.scrollValue_ = num24;
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (this.select_ < this.buildList_[this.buildCategory_].Length)
						{
							int[] array8 = this.buildList_[this.buildCategory_][this.select_];
							if (-1 == array8[0])
							{
								if (this.apdat_.frmGame_.DestructMode())
								{
									return this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
								}
							}
							else if (-2 == array8[0])
							{
								if (this.apdat_.frmGame_.ReplaceMode(null))
								{
									return this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
								}
							}
							else
							{
								data.ChipModel chipModel2 = this.apdat_.chipModels_[array8[1]];
								int price_ = chipModel2.price_;
								if (chipModel2.Check(128) && chipModel2.haveNum_ <= 0)
								{
									if (this.apdat_.map_.modelTable_[chipModel2.id_].Size() == 0)
									{
										return base.Push(MakeDialog("その施設は持っていません"));
									}
									return base.Push(MakeDialog("在庫がありません<br>既存の施設を撤去してください"));
								}
								else if (!this.apdat_.CheckMoney(price_))
								{
									return base.Push(MakeDialog("資金が足りません"));
								}
								else if (this.apdat_.frmGame_.BuildMode(array8[1], true))
								{
									this.apdat_.frmGame_.buildEffectWait_ = 0;
									this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
									if (this.apdat_.frmGame_.state_ == 1 && !BitUtil.Check(this.apdat_.save_.ints[11], 512))
									{
										base.Push(MakeTalkForm(0, "画面をスクロールしながら建てる場所を選びます。建物をタッチしながら動かせば細かい調整もできます。", string.Empty));
										this.apdat_.save_.ints[11] |= 512;
									}
									else if (this.apdat_.frmGame_.state_ == 2 && !BitUtil.Check(this.apdat_.save_.ints[11], 1024))
									{
										base.Push(MakeTalkForm(0, LT("これから<0>を敷きます!!<br>敷き始めたい場所をタッチで決めると、そのままドラッグで<0>を伸ばせます。", chipModel2.name_), string.Empty));
										this.apdat_.save_.ints[11] |= 1024;
									}
									return true;
								}
							}
						}
					}
					else if (this.apdat_.IsPushSoftLabel(7))
					{
						SubForm subForm6 = new SubForm(18);
						subForm6.chipModel_ = this.apdat_.chipModels_[this.buildList_[this.buildCategory_][this.select_][1]];
						return base.Push(subForm6);
					}
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
			}
			else if (18 == this.type_)
			{
				if (null != this.dialog_)
				{
					if (this.dialog_.type_ == 19)
					{
						if (-99 != this.dialog_.result_)
						{
							this.building_.saleItem_ = this.dialog_.result_;
						}
					}
					else if (21 == this.dialog_.type_ && 0 == this.dialog_.result_)
					{
						return base.Pop();
					}
					this.dialog_ = null;
				}
				game.Human human = null;
				if (this.building_ != null && null != this.building_.human_)
				{
					human = this.building_.human_;
				}
				int num25 = this.page_;
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1) % this.tabs_.Length;
				}
				if (num25 != this.page_)
				{
					this.scrollValue_ = 0;
					this.select_ = 0;
				}
				int num26 = this.tabs_[this.page_];
				if (this.apdat_.IsPushSoftLabel(9))
				{
					kfw.panel.MainPanel mainPanel = new kfw.panel.MainPanel(LT("施設の名前変更"), this.building_.name_, 10);
					mainPanel.Show(this.canvas_, delegate(string name)
					{
						if (name != null && !this.building_.name_.Equals(name))
						{
							this.building_.name_ = name;
							this.building_.isNameChange_ = true;
						}
						this.formMan_.DrawAllForms();
					});
					return true;
				}
				if (0 == num26)
				{
					if (this.building_ != null && 3 == this.chipModel_.type_ && this.canvas_.CheckKeyPulse(1048576))
					{
						this.dialog_ = new SubForm(19);
						this.dialog_.chipModel_ = this.chipModel_;
						this.dialog_.mapchip_ = this.mapchip_;
						return base.Push(this.dialog_);
					}
					else if (this.building_ != null && 1 == this.chipModel_.type_ && null != this.building_.human_ && this.canvas_.CheckKeyPulse(1048576))
					{
						this.dialog_ = new SubForm(21);
						this.dialog_.human_ = this.building_.human_;
						return base.Push(this.dialog_);
					}
					else if (this.building_ != null && 5 == this.chipModel_.type_ && this.canvas_.CheckKeyPulse(1048576))
					{
						SubForm subForm7 = new SubForm(SubForm.TYPE_MATERIAL);
						if (111 == this.chipModel_.id_)
						{
							subForm7.select_ = 1;
						}
						if (112 == this.chipModel_.id_)
						{
							subForm7.select_ = 2;
						}
						return base.Push(subForm7);
					}
				}
				else if (1 == num26)
				{
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						this.scrollValue_ = main.AppData.ClampMin(this.scrollValue_ - 1, 0);
					}
					else if (this.canvas_.CheckKeyRepeat(524288))
					{
						this.scrollValue_ = main.AppData.ClampMax(this.scrollValue_ + 1, main.AppData.ClampMin(this.ary1_.Size() - 7, 0));
					}
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
			}
			else if (19 == this.type_)
			{
				this.ScrollControl(this.list1_.Length, 6);
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					return this.Pop(this.list1_[this.select_]);
				}
				if (this.apdat_.IsPushSoftLabel(2))
				{
					return this.Pop(-99);
				}
			}
			else if (20 == this.type_)
			{
				if (null != this.dialog_)
				{
					if (30 == this.dialog_.type_ && 0 == this.dialog_.result_ && this.dialog_.list1_.Length > 0)
					{
						data.LordData lordData = this.apdat_.lordData_[this.territoryData_.lord_];
						this.WarReady(lordData, this.dialog_.list1_);
						this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
						this.apdat_.ExecEvent(134, this.territoryData_.name_, null);
						this.apdat_.warMarchTimeMax_ = -1;
						this.apdat_.frmAction_.lord_ = lordData;
						this.apdat_.frmGame_.AddCommandFade(1);
						this.apdat_.frmGame_.AddCommandChangeForm(3);
						return base.Pop();
					}
					else if (1 == this.dialog_.type_ && 0 == this.dialog_.result_)
					{
						this.apdat_.save_.ints[33]--;
						this.apdat_.frmGame_.OpenTerritory(this.territoryData_.id_);
						return base.Pop();
					}
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (!this.territoryData_.Check(32))
					{
						if (this.apdat_.save_.ints[33] > 0)
						{
							return this.Push("土地の権利証と交換します", SubForm.BUTTONSTR_HAI_IIE);
						}
					}
					else if (this.territoryData_.capture_)
					{
						this.dialog_ = new SubForm(30);
						this.dialog_.lordData_ = this.apdat_.lordData_[this.territoryData_.lord_];
						return base.Push(this.dialog_);
					}
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					return this.Pop(-99);
				}
			}
			else if (21 == this.type_ || 28 == this.type_)
			{
				if (null != this.dialog_ && 28 == this.type_ && 0 == this.dialog_.result_)
				{
					data.Character character2 = this.apdat_.characters_[this.list1_[this.page_]];
					this.apdat_.SubMoney(character2.GetCost(), 5);
					this.apdat_.save_.ints[39]++;
					this.apdat_.frmGame_.AppearNewVillager(character2);
					return base.Pop();
				}
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
				}
				data.Character character3 = this.apdat_.characters_[this.list1_[this.page_]];
				int num27 = this.tabs_[this.tab_];
				if (1 == num27)
				{
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (!this.apdat_.CheckMoney(character3.GetCost()))
						{
							return this.Push("お金が足りません");
						}
						return this.Push(LT("<0>を支払い、<br>里の仲間に加えます", YEN((long)character3.GetCost())), SubForm.BUTTONSTR_HAI_IIE);
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else if (2 == num27)
				{
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (!character3.CheckMaxLevel())
						{
							int levelUpCost = character3.GetLevelUpCost();
							if (!this.apdat_.CheckMoney(levelUpCost))
							{
								return this.Push("お金が足りません");
							}
							this.apdat_.SubMoney(levelUpCost, 5);
							SubForm subForm8 = new SubForm(34);
							subForm8.chara_ = character3;
							return base.Push(subForm8);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else
				{
					int num28 = character3.equip_.Length + 1;
					if (this.canvas_.CheckKeyRepeat(131072))
					{
						this.select_ = (this.select_ - 1 + num28) % num28;
					}
					else if (this.canvas_.CheckKeyRepeat(524288))
					{
						this.select_ = (this.select_ + 1 + num28) % num28;
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (this.select_ < character3.equip_.Length)
						{
							SubForm subForm9 = new SubForm(SubForm.TYPE_EQUIP);
							subForm9.chara_ = character3;
							subForm9.page_ = this.select_;
							return base.Push(subForm9);
						}
						this.apdat_.ExecEvent(190);
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(2))
						{
							return base.Pop();
						}
						if (this.apdat_.IsPushSoftLabel(8))
						{
							character3.SetEquip(this.select_, -1);
						}
					}
				}
				if (this.apdat_.IsPushSoftLabel(6))
				{
					game.Human human2 = this.apdat_.SearchHuman(character3.id_);
					if (null != human2)
					{
						this.apdat_.frmGame_.ChangeState(0);
						this.apdat_.frmGame_.StartCatch(human2);
						return this.Pop(0);
					}
					this.apdat_.RemovePopupMessages(100);
					this.apdat_.AddPopupMessage(0, LT("<co=200,0,0><0>さんは里にいません</co>", character3.name_), 100, 22, SubForm.TYPE_DIALOG2, 0);
					this.apdat_.frmGame_.ChangeState(0);
					return this.Pop(0);
				}
			}
			else if (22 == this.type_ || SubForm.TYPE_TAKECHARA == this.type_)
			{
				if (null != this.dialog_)
				{
					if (this.dialog_.type_ == SubForm.TYPE_EQUIP)
					{
						this.value1_ = this.dialog_.page_;
					}
					else
					{
						if (this.dialog_.type_ == 21 && 0 == this.dialog_.result_)
						{
							return base.Pop();
						}
						this.select_ = this.dialog_.page_;
						this.ScrollUpdate(this.list1_.Length, 7);
					}
					this.dialog_ = null;
				}
				this.ScrollControl(this.list1_.Length, 7);
				if (this.tabs_[this.page_] == 8)
				{
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.value1_--;
					}
					else if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.value1_++;
					}
					if (this.value1_ < 0)
					{
						this.value1_ = 0;
						this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
					}
					else if (this.value1_ >= 4)
					{
						this.value1_ = 3;
						this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
					}
				}
				else if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
					if (this.tabs_[this.page_] == 8)
					{
						this.value1_ = 3;
					}
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
					if (this.tabs_[this.page_] == 8)
					{
						this.value1_ = 0;
					}
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					if (SubForm.TYPE_TAKECHARA == this.type_)
					{
						return this.Pop(this.select_);
					}
					if (this.tabs_[this.page_] == 8)
					{
						this.dialog_ = new SubForm(SubForm.TYPE_EQUIP);
						this.dialog_.chara_ = this.apdat_.characters_[this.list1_[this.select_]];
						this.dialog_.page_ = this.value1_;
						return base.Push(this.dialog_);
					}
					this.dialog_ = new SubForm(21);
					this.dialog_.list1_ = this.list1_;
					this.dialog_.page_ = this.select_;
					this.dialog_.arg1_ = this.arg1_;
					this.dialog_.arg2_ = -1;
					if (this.tabs_[this.page_] == 2)
					{
						this.dialog_.arg2_ = 0;
					}
					return base.Push(this.dialog_);
				}
				else if (this.apdat_.IsPushSoftLabel(2))
				{
					return base.Pop();
				}
				else if (this.apdat_.IsPushSoftLabel(16))
				{
					SubForm subForm11 = new SubForm(SubForm.TYPE_SORT_MENU);
					subForm11.list1_ = this.list1_;
					subForm11.selectList_ = this.selectList_;
					return base.Push(subForm11);
				}
			}
			else if (31 == this.type_)
			{
				this.ScrollControl(this.list1_.Length, 6);
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				if (this.canvas_.CheckKeyPulse(1048576))
				{
					this.selectList_[this.select_] = !this.selectList_[this.select_];
				}
				else
				{
					if (this.apdat_.IsPushSoftLabel(2))
					{
						int num29 = 0;
						int num30 = 0;
						for (int k = 0; k < this.selectList_.Length; k++)
						{
							if (this.selectList_[k])
							{
								num30 += this.apdat_.characters_[this.list1_[k]].GetCost();
								num29++;
							}
						}
						int battleForceMax = this.apdat_.GetBattleForceMax(this.lordData_);
						if (-1 != battleForceMax && num29 > battleForceMax)
						{
							return this.Push("参加出来る最大人数を<br>超えています");
						}
						return base.Pop();
					}
					else if (this.apdat_.IsPushSoftLabel(14))
					{
						if (this.list1_[this.select_] != -1)
						{
							SubForm subForm12 = new SubForm(21);
							subForm12.list1_ = this.list1_;
							subForm12.page_ = this.select_;
							return base.Push(subForm12);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(16))
					{
						SubForm subForm13 = new SubForm(SubForm.TYPE_SORT_MENU);
						subForm13.list1_ = this.list1_;
						subForm13.selectList_ = this.selectList_;
						subForm13.arg1_ = 1;
						return base.Push(subForm13);
					}
				}
			}
			else
			{
				if (23 == this.type_ || 24 == this.type_ || 25 == this.type_ || 26 == this.type_)
				{
					if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
					{
						this.frame_ = 27;
					}
					if (this.frame_ >= 27)
					{
						this.apdat_.resCom_.seb[48].Frame();
						if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
						{
							return base.Pop();
						}
					}
				}
				else if (27 == this.type_)
				{
					if (null != this.dialog_)
					{
						if (0 == this.dialog_.result_)
						{
							data.LordData lordData2 = this.apdat_.lordData_[this.list1_[this.page_]];
							int[] list1_ = this.dialog_.list1_;
							if (3 == lordData2.type_)
							{
								this.apdat_.save_.ints[51] = 0;
							}
							this.WarReady(lordData2, list1_);
							if (1 == lordData2.type_)
							{
								if (list1_.Length == 0)
								{
									this.apdat_.ExecEvent(123);
								}
								else
								{
									this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
									this.apdat_.ExecEvent(122);
								}
							}
							else if (5 == lordData2.type_)
							{
								if (list1_.Length == 0)
								{
									this.apdat_.ExecEvent(123);
								}
								else
								{
									this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
									this.apdat_.ExecEvent(192);
								}
							}
							else
							{
								this.apdat_.save_.ints[13] = this.apdat_.GetBattleForceTalker();
								if (2 == lordData2.type_)
								{
									this.apdat_.ExecEvent(155, lordData2.name_, null);
								}
								else if (4 == lordData2.type_)
								{
									this.apdat_.ExecEvent(155, lordData2.name_, null);
								}
								else
								{
									this.apdat_.ExecEvent(156, lordData2.name_, null);
								}
								this.apdat_.warMarchTimeMax_ = -1;
								this.apdat_.frmAction_.lord_ = lordData2;
								this.apdat_.frmGame_.AddCommandFade(1);
								this.apdat_.frmGame_.AddCommandChangeForm(3);
							}
							return base.Pop();
						}
						this.dialog_ = null;
					}
					int num31 = this.page_;
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.page_ = (this.page_ - 1 + this.list1_.Length) % this.list1_.Length;
					}
					else if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.page_ = (this.page_ + 1 + this.list1_.Length) % this.list1_.Length;
					}
					if (null == this.apdat_.viewFighters_ || this.page_ != num31)
					{
						this.apdat_.viewFighters_ = new FastVector();
						data.LordData lordData3 = this.apdat_.lordData_[this.list1_[this.page_]];
						for (int l = 0; l < 4; l++)
						{
							data.Character character4 = null;
							if (lordData3.soldiersChara_[l] == -1)
							{
								for (int m = 0; m < lordData3.joinCharacters_.Length; m++)
								{
									if (lordData3.joinCharacters_[m][0] != -1 && this.apdat_.characters_[lordData3.joinCharacters_[m][0]].GetSoldierType() == l)
									{
										character4 = this.apdat_.characters_[lordData3.joinCharacters_[m][0]];
										break;
									}
								}
							}
							else
							{
								character4 = data.Character.seriesTable_[lordData3.soldiersChara_[l]][0];
							}
							if (character4 == null)
							{
								this.apdat_.viewFighters_.AddElement(null);
							}
							else
							{
								battle.Fighter fighter = new battle.Fighter(0, character4.id_);
								this.apdat_.viewFighters_.AddElement(fighter);
								data.Character pet = character4.GetPet();
								if (pet != null && pet.Check(8))
								{
									battle.Fighter fighter2 = new battle.Fighter(2, pet.id_);
									fighter2.partner_ = fighter;
									fighter.partner_ = fighter2;
									fighter.posture_ = 2;
								}
							}
						}
					}
					for (int n = 0; n < this.apdat_.viewFighters_.elementCount; n++)
					{
						if (this.apdat_.viewFighters_.elementData[n] != null)
						{
							battle.Fighter fighter3 = (battle.Fighter)this.apdat_.viewFighters_.elementData[n];
							fighter3.Update();
							fighter3.Move();
						}
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						data.LordData lordData4 = this.apdat_.lordData_[this.list1_[this.page_]];
						if (0 == lordData4.id_)
						{
							SubForm subForm14 = new SubForm(33);
							return base.Push(subForm14);
						}
						if (-1 == this.apdat_.warLord_ && 3 == lordData4.type_ && 0 < this.apdat_.save_.ints[53])
						{
							this.apdat_.ExecEvent(185);
						}
						else if (-1 == this.apdat_.warLord_ && 1 == lordData4.state_)
						{
							this.dialog_ = new SubForm(30);
							this.dialog_.lordData_ = lordData4;
							return base.Push(this.dialog_);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else if (29 == this.type_)
				{
					if (null != this.dialog_)
					{
						if (0 == this.dialog_.result_)
						{
							return true;
						}
						this.dialog_ = null;
					}
					this.frame_ = (this.frame_ + 1) % 20;
					int num32 = this.page_;
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.page_ = (this.page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.page_ = (this.page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
					}
					if (num32 != this.page_)
					{
						this.select_ = main.AppData.ClampMax(this.select_ - this.scrollValue_, this.qary1_[this.page_].Size() - 1);
						this.scrollValue_ = 0;
					}
					java.util.Vector vector = this.qary1_[this.page_];
					if (vector.Size() > 0)
					{
						this.ScrollControl(vector.Size(), 6);
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (vector.Size() > 0)
						{
							data.ItemData itemData = this.apdat_.itemData_[((java.lang.JInteger)vector.ElementAt(this.select_)).IntValue()];
							if (!this.apdat_.CheckMoney(itemData.price_))
							{
								return base.Push(MakeDialog("お金が足りません"));
							}
							this.apdat_.SubMoney(itemData.price_, 3);
							itemData.buyNum_++;
							itemData.stock_++;
							itemData.RaisePrice();
							if (itemData.saleNum_ > 0 && !itemData.infinitySale_ && (itemData.saleNum_ -= 1) <= 0)
							{
								for (int num33 = 0; num33 < this.qary1_.Length; num33++)
								{
									for (int num34 = this.qary1_[num33].Size() - 1; num34 >= 0; num34--)
									{
										int num35 = ((java.lang.JInteger)this.qary1_[num33].ElementAt(num34)).IntValue();
										if (num35 == itemData.id_)
										{
											this.qary1_[num33].RemoveElementAt(num34);
										}
									}
								}
							}
							SubForm subForm15 = this.apdat_.ExecuteScript(itemData.purchaseScript_, true, null, null, 0);
							if (this.qary1_[0].Size() == 0)
							{
								this.apdat_.ExecEvent(115);
								for (int num36 = 0; num36 < this.list2_.Length; num36++)
								{
									if (this.list2_[num36] > 0)
									{
										this.apdat_.itemData_[num36].new_ = false;
									}
								}
								return base.Pop();
							}
							this.select_ = main.AppData.ClampMax(this.select_, vector.Size() - 1);
							this.ScrollUpdate(vector.Size(), 6);
							this.apdat_.ExecEvent(116);
						}
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(2))
						{
							if (!this.apdat_.CheckAlreadyEvent(115))
							{
								this.apdat_.ExecEvent(115, null, null);
							}
							for (int num37 = 0; num37 < this.list2_.Length; num37++)
							{
								if (this.list2_[num37] > 0)
								{
									this.apdat_.itemData_[num37].new_ = false;
								}
							}
							return base.Pop();
						}
						if (this.apdat_.IsPushSoftLabel(11))
						{
							this.mode_ = (this.mode_ + 1) % 2;
						}
					}
				}
				else if (30 == this.type_)
				{
					bool flag2 = false;
					if (null != this.dialog_)
					{
						java.util.Vector vector2 = new java.util.Vector();
						for (int num38 = 0; num38 < this.dialog_.selectList_.Length; num38++)
						{
							if (this.dialog_.selectList_[num38])
							{
								vector2.AddElement(new java.lang.JInteger(this.dialog_.list1_[num38]));
							}
						}
						this.list1_ = this.apdat_.IntegerVectorToIntAry(vector2);
						for (int num39 = 0; num39 < this.apdat_.characters_.Length; num39++)
						{
							this.apdat_.characters_[num39].join_ = false;
						}
						for (int num40 = 0; num40 < this.list1_.Length; num40++)
						{
							this.apdat_.characters_[this.list1_[num40]].join_ = true;
						}
						flag2 = true;
						this.dialog_ = null;
					}
					if (this.canvas_.CheckKeyRepeat(65536))
					{
						this.select_ = (this.select_ - 1 + 3) % 3;
					}
					if (this.canvas_.CheckKeyRepeat(262144))
					{
						this.select_ = (this.select_ + 1 + 3) % 3;
					}
					if (null == this.apdat_.viewFighters_ || flag2)
					{
						this.apdat_.viewFighters_ = new FastVector();
						for (int num41 = 0; num41 < this.list1_.Length; num41++)
						{
							data.Character character5 = this.apdat_.characters_[this.list1_[num41]];
							battle.Fighter fighter4 = new battle.Fighter(0, character5.id_);
							fighter4.warMode_ = true;
							fighter4.soldierType_ = character5.GetSoldierType();
							fighter4.flag_ |= 2;
							this.apdat_.viewFighters_.AddElement(fighter4);
							data.Character pet2 = character5.GetPet();
							if (pet2 != null && pet2.Check(8))
							{
								battle.Fighter fighter5 = new battle.Fighter(2, pet2.id_);
								fighter5.x_ = fighter4.x_ - 8f;
								fighter5.z_ = fighter4.z_ - 3f;
								fighter5.partner_ = fighter4;
								fighter4.partner_ = fighter5;
								fighter4.posture_ = 2;
							}
						}
						for (int num42 = 0; num42 < this.apdat_.viewFighters_.elementCount - 1; num42++)
						{
							for (int num43 = this.apdat_.viewFighters_.elementCount - 1; num43 > num42; num43--)
							{
								battle.Fighter fighter6 = (battle.Fighter)this.apdat_.viewFighters_.elementData[num43 - 1];
								battle.Fighter fighter7 = (battle.Fighter)this.apdat_.viewFighters_.elementData[num43];
								if (fighter6.soldierType_ > fighter7.soldierType_)
								{
									main.AppData.ArrayChange(this.apdat_.viewFighters_, num43 - 1, num43);
								}
							}
						}
					}
					for (int num44 = 0; num44 < this.apdat_.viewFighters_.elementCount; num44++)
					{
						battle.Fighter fighter8 = (battle.Fighter)this.apdat_.viewFighters_.elementData[num44];
						fighter8.Update();
						fighter8.Move();
					}
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (0 == this.select_)
						{
							this.dialog_ = new SubForm(31);
							this.dialog_.lordData_ = this.lordData_;
							bool[] array9 = new bool[this.apdat_.characters_.Length];
							for (int num45 = 0; num45 < this.apdat_.characters_.Length; num45++)
							{
								data.Character character6 = this.apdat_.characters_[num45];
								if (0 == character6.type_ && 2 == character6.state_)
								{
									array9[num45] = true;
								}
							}
							java.util.Vector vector3 = new java.util.Vector();
							for (int num46 = 0; num46 < array9.Length; num46++)
							{
								if (array9[num46])
								{
									vector3.AddElement(new java.lang.JInteger(num46));
								}
							}
							if (vector3.Size() == 0)
							{
								return this.Push("参加出来る人がいません");
							}
							this.dialog_.list1_ = this.apdat_.IntegerVectorToIntAry(vector3);
							this.dialog_.selectList_ = new bool[vector3.Size()];
							for (int num47 = 0; num47 < this.list1_.Length; num47++)
							{
								int num48 = this.list1_[num47];
								num48 = main.AppData.Search(this.dialog_.list1_, num48);
								if (num48 != -1)
								{
									this.dialog_.selectList_[num48] = true;
								}
							}
							for (int num49 = 0; num49 < this.dialog_.selectList_.Length; num49++)
							{
								for (int num50 = this.dialog_.selectList_.Length - 1; num50 > num49; num50--)
								{
									if (!this.dialog_.selectList_[num50 - 1] && this.dialog_.selectList_[num50])
									{
										main.AppData.ArrayChange(this.dialog_.selectList_, num50 - 1, num50);
										main.AppData.ArrayChange(this.dialog_.list1_, num50 - 1, num50);
									}
								}
							}
							return base.Push(this.dialog_);
						}
						else if (1 == this.select_)
						{
							if (this.list1_.Length == 0)
							{
								return this.Push("参加者がいません");
							}
							SubForm subForm16 = new SubForm(SubForm.TYPE_FORMATION);
							subForm16.list1_ = this.list1_;
							return base.Push(subForm16);
						}
						else if (2 == this.select_)
						{
							if (this.list1_.Length == 0)
							{
								return this.Push("最低１人は参加してください");
							}
							int marchCost = this.lordData_.GetMarchCost(this.list1_);
							if (!this.apdat_.CheckMoney(marchCost))
							{
								return this.Push("お金が足りません");
							}
							this.apdat_.SubMoney(marchCost, 1);
							return this.Pop(0);
						}
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						return base.Pop();
					}
				}
				else if (32 == this.type_)
				{
					if (null != this.dialog_)
					{
						if (0 == this.dialog_.result_)
						{
							data.ItemData itemData2 = this.apdat_.itemData_[this.list1_[this.select_]];
							this.apdat_.ExecuteScript(itemData2.labScript_, true, null, null, 0);
							itemData2.ChangeState(2);
							this.apdat_.SubMoney(itemData2.labCost_, 6);
							this.apdat_.save_.ints[25] = itemData2.id_;
							this.apdat_.save_.ints[26] = 0;
							for (int num51 = 0; num51 < this.list2_.Length; num51++)
							{
								if (this.list2_[num51] > 0)
								{
									this.apdat_.itemData_[num51].new_ = false;
								}
							}
							this.apdat_.AddPopupMessage(0, LT("『<co=0,0,255><0></co>』の研究開始", itemData2.name_));
							return base.Pop();
						}
						this.dialog_ = null;
					}
					this.ScrollControl(this.list1_.Length, 6);
					if (this.canvas_.CheckKeyPulse(1048576))
					{
						if (this.list1_.Length == 0)
						{
							for (int num52 = 0; num52 < this.list2_.Length; num52++)
							{
								if (this.list2_[num52] > 0)
								{
									this.apdat_.itemData_[num52].new_ = false;
								}
							}
							return base.Pop();
						}
						data.ItemData itemData3 = this.apdat_.itemData_[this.list1_[this.select_]];
						if (!this.apdat_.CheckMoney(itemData3.labCost_))
						{
							return base.Push(MakeDialog("お金が足りません"));
						}
						return this.Push(LT("<0>支払い<br><1>を研究します", YEN((long)itemData3.labCost_) + "\t" + itemData3.name_), SubForm.BUTTONSTR_HAI_IIE);
					}
					else if (this.apdat_.IsPushSoftLabel(2))
					{
						for (int num53 = 0; num53 < this.list2_.Length; num53++)
						{
							if (this.list2_[num53] > 0)
							{
								this.apdat_.itemData_[num53].new_ = false;
							}
						}
						return base.Pop();
					}
				}
				else
				{
					return this._update2();
				}
			}
			this.SetSoftlabel();
			return true;
		}
	}
}
