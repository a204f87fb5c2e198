/*
 * Boot screen model that adds nothing to BaseModel.
 */
using UnityEngine;
using Jalrivia.Shared.Utilities;
using System.Linq.Expressions;

namespace Jalrivia.GameSystem.Model
{
	public class BootModel : BaseModel
	{
	}
}
