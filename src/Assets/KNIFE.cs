/*
 * Moves a thrown knife along a ballistic arc that is computed by hand from a start point to a
 * target point, then decides what happens when it lands. Init works out a fixed-speed launch
 * (horizontal and vertical velocity, flight time), and Update places the knife on that arc each
 * frame from the elapsed time m_fT. On arrival Update asks whichever manager it found for a hit
 * type. A board hit sticks the knife to the wheel in wheel-local space with a fading wobble. A
 * bonus hit hands the knife to the rigidbody with a bounce force. Anything else, or a target at or
 * below ground in Init, flies a second arc to the ground and wobbles there.
 */
using UnityEngine;

public class KNIFE : MonoBehaviour {
	/// <summary>
	/// Start fills this field, or the tutorial field below when this lookup returns null; Update
	/// uses the tutorial manager when it is set.
	/// </summary>
	KNIFETHROWMANAGER	m_NewKnifeBoardScript;
	KNIFETHROWMANAGER_TUTORIAL	m_NewKnifeBoardTutorialScript;

	/// <summary>
	/// Starts true, so the first arc plays unless Init has already sent the knife down the
	/// ground-miss path.
	/// </summary>
	private bool		m_bFlying = true;
	private Transform	m_TipTransform;
	private Transform	m_WheelTransform;
	private bool		m_bTipScript = true;
	private Vector3		m_vStartPos;
	private Vector3		m_vFinishPos;
	private Quaternion	m_qRot;
	public float		m_fDecendFactor = 1.0f;
	public float		m_fBonusBounce = 300.0f;
	public float		m_fFloorBounce = 300.0f;

	private Vector3		m_vHitPos;
	private Vector3		m_vUnitVelocity;
	private bool		m_bHit;
	private bool		m_bMissTarget;
	private bool		m_bHitGround;
	private float		m_fSqrRange;
	/// <summary>
	/// Seconds since the current arc began; it is reset to zero when a second arc to the ground
	/// starts.
	/// </summary>
	public	float		m_fT;
	private float		m_fHitTime;

	private float		m_fG;
	private float		m_fY0;

	private float		m_fRange;

	public	float		m_fFlightTime;

	private float		m_fVelX;
	private float		m_fVelY;

	public Vector3		m_vXZ;

	void Start () {
		m_TipTransform = gameObject.transform.GetChild(0);
		m_NewKnifeBoardScript =	GameObject.Find("go_KnifeThrowingManager").GetComponent<KNIFETHROWMANAGER>();
		if (m_NewKnifeBoardScript == null)
		{
			m_NewKnifeBoardTutorialScript =	GameObject.Find("go_KnifeThrowingManager").GetComponent<KNIFETHROWMANAGER_TUTORIAL>();
		}
	}

	//初期化
	public void Init(Vector3 vPos, Vector3 vHit)
	{
		rigidbody.isKinematic	=	true;

		m_bHit		=	false;
		m_vStartPos	=	vPos;
		m_vHitPos	=	vHit;
		m_fT		=	0.0f;
		
		// Negative because y is up; the flight-time formula relies on this sign.
		m_fG		=	-9.8f;
		
		//投げ始めの高さを計算
		m_fY0 = m_vStartPos.y - m_vHitPos.y;
		
		//当たった場所に何もない場合は地面に射線を延長して当てに行く
		Vector3 vD = m_vHitPos - m_vStartPos;
		// When the target is at or below y = 0, the ray from the start through the target is cut
		// with the ground plane, and the knife flies a miss arc straight there. m_vHitPos becomes
		// the start so that the miss branch in Update draws the arc from the launch point.
		if (m_vHitPos.y <= 0)
		{
			Ray	ray = new Ray(vPos, vD);
			Plane	plane = new Plane(Vector3.up, Vector3.zero);
			
			float	fDistance = 1.0f;
			plane.Raycast(ray, out fDistance);
			Vector3	vHitPoint = ray.origin + fDistance * ray.direction;
			m_vFinishPos = vHitPoint;

			
			//投げ始めと終点の位置を入れ替える
			m_vHitPos	=	m_vStartPos;
			vD			=	m_vFinishPos - m_vHitPos;
				
			m_fY0		=	m_vHitPos.y - m_vFinishPos.y;
			m_bMissTarget	=	true;
			m_bFlying	=	false;
		}
		
		// Squared straight-line distance; its root feeds both the launch solution and the pitch
		// angle in Update.
		m_fSqrRange	= vD.x * vD.x + vD.y * vD.y + vD.z * vD.z;
		// Random roll between -30 and +30 degrees; Euler(180, …) turns the knife over relative to
		// its travel direction.
		float	fRot = -30.0f + Random.value * 60.0f;
		m_qRot =  Quaternion.LookRotation(vD) * Quaternion.Euler(180, 0, fRot);
		
		m_vUnitVelocity = vD;
		m_vUnitVelocity.Normalize();
		
		// x.zベクトル
		m_vXZ = new Vector3(vD.x, 0, vD.z);
		m_vXZ.Normalize();

		// x.zの間の距離
		m_fRange = Mathf.Sqrt(vD.x * vD.x + vD.z * vD.z);

		//－－ここから計算――ー
		float v0 = 25.0f;
		// Elevation of the target seen from the start, positive when the target is higher. Both
		// branches reduce to the same expressions, since cos(-a) = cos(a) and -sin(-a) = sin(a).
		float norm = Mathf.Atan(-m_fY0 / m_fRange);
		if (norm >= 0)
		{
			// Worked on flat ground with a distance of 10: yp ≈ -0.157 and phi ≈ -0.079 rad. That
			// gives VelY ≈ 1.97, VelX ≈ 24.92 and a flight time of about 0.40 s, and 24.92 × 0.40
			// ≈ 10. If the target is beyond what speed 25 can reach, |yp| exceeds 1 and Mathf.Asin
			// yields NaN.
			float yp = Mathf.Sqrt(m_fSqrRange) * m_fG * Mathf.Cos(norm) * Mathf.Cos(norm) / (v0 * v0) + Mathf.Sin(norm);
			float phi = 0.5f * (Mathf.Asin(yp) - norm);
			m_fVelY = -v0 * Mathf.Sin(phi - norm);
			m_fVelX = v0 * Mathf.Cos(phi - norm);
			// phi comes out negative and so does m_fG, which makes the flight time positive.
			m_fFlightTime = (2 * v0 * Mathf.Sin(phi)) / (m_fG * Mathf.Cos(norm));
		}
		else
		{
			float yp = Mathf.Sqrt(m_fSqrRange) * m_fG * Mathf.Cos(-norm) * Mathf.Cos(-norm) / (v0 * v0) - Mathf.Sin(-norm);
			float phi = 0.5f * (Mathf.Asin(yp) + -norm);
			m_fVelY = -v0 * Mathf.Sin(phi - norm);
			m_fVelX = v0 * Mathf.Cos(phi - norm);
			m_fFlightTime = (2 * v0 * Mathf.Sin(phi)) / (m_fG * Mathf.Cos(norm));
		}
	}

	//x.z
	Vector3	GetQuadraticXY(float fTime)
	{	
		// The offset is measured from the launch point, which the caller adds. Horizontal travel
		// is laid along the unit m_vXZ direction.
		float x = m_fVelX * fTime;
		float y = m_fVelY * fTime + 0.5f * m_fG * fTime * fTime;
		
		Vector3	vXZ = x * m_vXZ;
		Vector3	vY = new Vector3(0, y, 0);
		return vXZ + vY;
	}


	void Update () {

		if( m_bFlying ){
			Vector3 position = m_vStartPos + GetQuadraticXY(m_fT);
			if( m_fT < m_fFlightTime ){
				transform.position	=	position;

				Vector3 vAxis = Vector3.Cross( m_vUnitVelocity, Vector3.up );
				vAxis.Normalize();
				
				float x2		=	(position - m_vStartPos).sqrMagnitude;
				// The pitch grows with straight-line distance from the start: 0 at launch, 90
				// halfway, 180 at the full range. This turns the knife from 180 down to 0 degrees
				// about the axis crossing its path.
				float fAngle	=	Mathf.Sqrt(x2) * 180 / Mathf.Sqrt(m_fSqrRange);

				transform.rotation = Quaternion.AngleAxis(180 - fAngle, vAxis) * m_qRot;
				
			}else{
				m_bFlying = false;
				
				// 的　に　つき　さっきる
				HITTYPE type;
				// The hit is tested at the planned target point, not the knife's current position.
				if (m_NewKnifeBoardTutorialScript)
				{
					type =	m_NewKnifeBoardTutorialScript.GetHitType(m_vHitPos);
				}
				else
				{
					type =	m_NewKnifeBoardScript.GetHitType(m_vHitPos);
				}
				
				//的にあたったら
				if(type == HITTYPE.HIT_BOARD){
					Transform	targetTransform;
					if (m_NewKnifeBoardTutorialScript)
					{
						targetTransform	=	m_NewKnifeBoardTutorialScript.m_HitTestObject.transform.FindChild("prop_TargetBoard_SwingArm/prop_TargetBoard_Wheel");
					}
					else
					{
						targetTransform	=	m_NewKnifeBoardScript.m_HitTestObject.transform.FindChild("prop_TargetBoard_SwingArm/prop_TargetBoard_Wheel");
					}
					m_WheelTransform	=	targetTransform.transform;
					
					//Position、Rotationをトランスフォームのローカルに変形
					m_vFinishPos	=	m_WheelTransform.InverseTransformPoint(m_vHitPos);
					m_qRot			=	Quaternion.Inverse( m_WheelTransform.rotation ) * m_qRot;
					
					m_fHitTime		=	0.0f;
					m_bHit			=	true;

					audio.Play();	//ここでヒット音

				}else if(type == HITTYPE.HIT_BONUS){ //ボーナス場所へのヒットだったら 跳ね返る

					if (m_NewKnifeBoardTutorialScript)
					{
						m_NewKnifeBoardTutorialScript.BonusHit(m_NewKnifeBoardTutorialScript.m_HitTestObject, transform.position);
					}
					else
					{
						m_NewKnifeBoardScript.BonusHit(m_NewKnifeBoardScript.m_HitTestObject, transform.position);
					}

					audio.Play();	//ここでヒット音

					// 物理演算を有効にする
					rigidbody.isKinematic = false;

					// 物理演算で跳ね返り
					Vector3 force = Vector3.Reflect( m_vHitPos - m_vStartPos, Vector3.back );
					force.Normalize();
					rigidbody.AddForceAtPosition( force * m_fBonusBounce, m_TipTransform.position );

				}else{
					m_bMissTarget	=	true;
					// Resetting m_fT restarts the timing. From here only the miss branch below
					// moves the knife, starting at m_vHitPos.
					m_fT = 0.0f;
					//地面上のどこかに転がす
					m_vFinishPos = m_vHitPos + m_vXZ * m_vHitPos.y * m_fDecendFactor;
					m_vFinishPos.y = 0.0f;

					//軌道計算を地面について再度
					float v0 = 25.0f;
					Vector3 vD = m_vFinishPos - m_vHitPos;
					m_fSqrRange = vD.x * vD.x + vD.y * vD.y + vD.z * vD.z;
					m_vUnitVelocity = vD;
					m_vUnitVelocity.Normalize();
					float fRot = -30.0f + Random.value * 60.0f;
					m_qRot =  Quaternion.LookRotation(vD) * Quaternion.Euler(180, 0, fRot);
					m_vXZ.x = vD.x;
					m_vXZ.y = 0;
					m_vXZ.z = vD.z;
					m_vXZ.Normalize();
					m_fRange = Mathf.Sqrt(vD.x * vD.x + vD.z * vD.z);
					
					m_fY0 = m_vHitPos.y - m_vFinishPos.y;
					
					float norm = Mathf.Atan(-m_fY0 / m_fRange);
					if (norm >= 0)
					{
						float yp = Mathf.Sqrt(m_fSqrRange) * m_fG * Mathf.Cos(norm) * Mathf.Cos(norm) / (v0 * v0) + Mathf.Sin(norm);
						float phi = 0.5f * (Mathf.Asin(yp) - norm);
						m_fVelY = -v0 * Mathf.Sin(phi - norm);
						m_fVelX = v0 * Mathf.Cos(phi - norm);
						m_fFlightTime = (2 * v0 * Mathf.Sin(phi)) / (m_fG * Mathf.Cos(norm));
					}
					else
					{
						float yp = Mathf.Sqrt(m_fSqrRange) * m_fG * Mathf.Cos(-norm) * Mathf.Cos(-norm) / (v0 * v0) - Mathf.Sin(-norm);
						float phi = 0.5f * (Mathf.Asin(yp) + -norm);
						m_fVelY = -v0 * Mathf.Sin(phi - norm);
						m_fVelX = v0 * Mathf.Cos(phi - norm);
						m_fFlightTime = (2 * v0 * Mathf.Sin(phi)) / (m_fG * Mathf.Cos(norm));
					}
				}
			}
		}
		
		// Removes the KNIFETIP component once, one second after the current arc's flight time.
		if (m_bTipScript && m_fT > m_fFlightTime + 1.0f)
		{
			Destroy(gameObject.GetComponentInChildren<KNIFETIP>());
			m_bTipScript	=	false;
		}
		
		if( m_bHit ){
			//	的 回転に　あわせて ピタに
			transform.position = m_WheelTransform.TransformPoint( m_vFinishPos );
			
			// After one second the physics pieces are removed. The collider check keeps this from
			// repeating, because a destroyed collider reads as null in later frames.
			if( m_fHitTime > 1.0f ){
				m_fHitTime = 1.0f;
				if (collider)
				{
					Destroy( collider );
					Destroy( rigidbody );
					Destroy (transform.FindChild("HandleCol").gameObject);
					Destroy (transform.FindChild("KnifeTip").gameObject);
				}
			}
				m_fHitTime += Time.deltaTime;
			
			// One full sine cycle per second, with an amplitude of 16·(1 − t) degrees that fades
			// to zero at t = 1. For example, t = 0.25 gives 12 degrees.
			float bounce	=	Mathf.Sin(m_fHitTime*2*Mathf.PI);
			
			Quaternion qBounce = Quaternion.AngleAxis(bounce * 16 * (1.0f - m_fHitTime), Vector3.right);
			
			transform.rotation = m_WheelTransform.rotation * m_qRot * qBounce;
		}
		
		if (m_bMissTarget)
		{
			if( m_fT < m_fFlightTime )
			{
				Vector3 position = m_vHitPos + GetQuadraticXY(m_fT);
				
				transform.position	=	position;

				Vector3 vAxis = Vector3.Cross(m_vUnitVelocity, Vector3.up);
				vAxis.Normalize();
				
				float x2		=	(position - m_vHitPos).sqrMagnitude;
				float fAngle	=	Mathf.Sqrt(x2) * 180 / Mathf.Sqrt(m_fSqrRange);
				transform.rotation = Quaternion.AngleAxis(180 - fAngle, vAxis) * m_qRot;
				
			}
			else
			{
				// The first frame past the flight time only resets the wobble timer and plays the
				// sound. Later frames pin the knife at m_vFinishPos and wobble it.
				if( !m_bHitGround ){
					m_fHitTime = 0.0f;
					m_bHitGround = true;

					audio.Play();	//ここで地面に打ち付けた音
				}else{
					
					transform.position = m_vFinishPos;
					
					if( m_fHitTime > 1.0f ){
						m_fHitTime = 1.0f;
					}
					
					float bounce	=	Mathf.Sin(m_fHitTime*2*Mathf.PI);
					
					Quaternion qBounce = Quaternion.AngleAxis(bounce * 16 * (1.0f - m_fHitTime), Vector3.right);
					
					m_fHitTime += Time.deltaTime;
					
					transform.rotation = m_qRot * qBounce;
				}
			}
		}
		
		// Advances on every frame in every state, which is what drives both arcs and the
		// tip-removal timer.
		m_fT += Time.deltaTime;
	}
}
