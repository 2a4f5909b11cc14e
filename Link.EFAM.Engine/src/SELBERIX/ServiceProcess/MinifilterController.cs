#region Using Directives

using System;
using System.ServiceProcess;
using Link.EFAM.Engine;
using LProf = Link.EFAM.Engine.Properties.Resources;

#endregion

namespace Link.SELBERIX.ServiceProcess
{
	/// <summary>
	/// Minifilter 서비스의 컨트롤과 조회를 제공합니다.
	/// </summary>
	/// <exclude />
	public class MinifilterController : ServiceController
	{
		#region Constructors

		/// <summary>
		/// <see cref="MinifilterController"/> 클래스의 인스턴스를 초기화합니다. 지정된 서비스 이름을 사용합니다.
		/// </summary>
		/// <param name="name">서비스 이름입니다.</param>
		public MinifilterController(string name)
			: base(name)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// 서비스가 설치되었는지 여부를 나타내는 값을 가져옵니다.
		/// </summary>
		/// <value>
		/// 서비스가 로컬 컴퓨터에 설치된 경우 <see langword="true"/>, 아닌 경우 <see langword="false"/>입니다.
		/// </value>
		public virtual bool IsInstalled
		{
			get
			{
				try
				{
					// Reading Status queries the service control manager. It throws
					// InvalidOperationException when no service with this name exists, and any
					// such exception is read as not installed.
					ServiceControllerStatus status = this.Status;
				}
				catch (InvalidOperationException)
				{
					return false;
				}

				return true;
			}
		}

		#endregion
	}
}
