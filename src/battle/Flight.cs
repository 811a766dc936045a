/*
 * Simulates one projectile fired by a Fighter. The constructor sets its launch point and a
 * horizontal velocity, aimed at the target or along the facing direction, and each Update call
 * advances it one frame. Landing and bouncing depend on the flight data type.
 */
using UnityEngine;

namespace battle
{
	public class Flight
	{
		public const float G = 0.25f;
		
		// 飛ぶ向き（toDir_）
		public const int DIR_RIGHT = 1;
		public const int DIR_LEFT = 3;
		
		// 飛んでいる最中（mode_）
		public const int NORMAL = 0;
		
		public Fighter shooter_;
		public int modelId_;
		public float x_; public float z_; public float h_;
		public float vx_; public float vh_; public float vz_;
		public int toDir_;
		public int mode_;
		public int frame_;
		
		public Fighter target_;
		public int offense_;
		public bool critical_;
		
		public float speed_;
		public float qx_; public float qz_; public float qh_;
		public float sx_; public float sh_; public float sz_;
		
		//誘導先の距離
		public float targetDiatance_;
		public float targetX_; public float targetZ_;
		//重力
		public float gravity_;
		
		//地形との衝突フラグ
		public bool collision_;
		//バウンド数
		public int bound_;
		
		public bool track_;
		
		public Flight( Fighter shooter, int modelId, float x, float z, float h, int toDir,
					   Fighter target, int offense, bool critical )
			: this( shooter, modelId, x, z, h, toDir, target, offense, critical,
					main.AppData.GetInstance().flightData_[modelId].speed_ )
		{
		}
		
		public Flight( Fighter shooter, int modelId, float x, float z, float h, int toDir,
					   Fighter target, int offense, bool critical, float speed )
		{
			shooter_ = shooter;
			modelId_ = modelId;
			// Current, previous (q) and start (s) positions all begin at the launch point.
			x_ = qx_ = sx_ = x; z_ = qz_ = sz_ = z; h_ = qh_ = sh_ = h;
			toDir_ = toDir;
			target_ = target;
			offense_ = offense;
			critical_ = critical;
			speed_ = speed;
			
			// Without a target, only direction 1 flies toward positive x; any other value flies
			// toward negative x.
			this.vx_ = (toDir == 1)? 1: -1;
			
			if( target_ != null ){
				targetX_ = target_.x_;
				targetZ_ = target_.z_;
				
				vx_ = targetX_ - x_;
				vz_ = targetZ_ - z_;
				
				// Normalizing and then multiplying by speed_ gives a velocity of length speed_;
				// for example, an offset of (3,4) gives d 5 and a unit vector of (0.6,0.8).
				float d = bririlin.unity.m3d4.util3d.FastMath.Sqrt(vx_ * vx_ + vz_ * vz_);
				vx_ /= d;
				vz_ /= d;
	
				targetDiatance_ = d;
			}
			
			this.vx_ *= speed_;
			this.vz_ *= speed_;
			
			track_ = true;
		}
		
		public void Update()
		{
			main.AppData apdat = main.AppData.GetInstance();
			data.FlightData flightData = apdat.flightData_[modelId_];
			
			qx_ = x_;
			qz_ = z_;
			qh_ = h_;
			
			if ( flightData.type_ == 0 && mode_ == 0 )
			{
				float height = 0;
				if ( h_ + vh_ <= height )
				{
					// This is the fraction of a step that reaches the ground; for example, h_ 2
					// and vh_ -4 give 0.5, so x and z advance half a step before the flight stops
					// in mode 2.
					float pos = h_ / bririlin.unity.m3d4.util3d.FastMath.Abs(vh_);
					x_ += vx_ * pos;
					z_ += vz_ * pos;
					h_ = height;
					mode_ = 2;
					frame_ = 0;
					gravity_ = 0;
					vx_ = 0; vz_ = 0; vh_ = 0;
				}
			}
			
			
			if ( flightData.type_ == 4 && mode_ == 0 )
			{
				if ( frame_ >= 40 ){
					mode_ = 1;
					frame_ = 160;
					
				}
				
				float height = 0;
				if ( h_ + vh_ <= height )
				{
					// The flight touches down at that fraction, its speed is damped and vh_ is
					// reversed, and then the remaining 1 - pos of the step uses the new velocity.
					float pos = h_ / bririlin.unity.m3d4.util3d.FastMath.Abs(vh_);
					x_ += vx_ * pos;
					z_ += vz_ * pos;
					h_ += vh_ * pos;
					pos = 1 - pos;
					
					vx_ *= 0.6f;
					vz_ *= 0.6f;
					vh_ *= -0.3f;
					
					// From the fourth ground contact on, all motion stops.
					if ( bound_ >= 3 ){
						vh_ = 0;
						gravity_ = 0;
						vx_ = 0;
						vz_ = 0;
						
					}
					
					x_ += vx_ * pos;
					z_ += vz_ * pos;
					h_ += vh_ * pos;
					
					if( h_ < height + 0.1f ){
						h_ = height + 0.1f;
					}
					frame_++;
					bound_++;
					// The early return skips the normal move and gravity on a bounce frame.
					return;
				}
			}
			
			x_ += vx_;
			z_ += vz_;
			h_ += vh_;
			// Gravity changes vh_ only after the move, so it takes effect on the next frame.
			if ( gravity_ != 0 )
			{
				vh_ -= gravity_;
			}
			
			frame_++;
		}
	}
}
