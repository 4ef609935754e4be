// Tests of the Unity engine stand-in's math: rotations, interpolation, matrices, colours and random numbers.
using UnityEngine;
using Xunit;

public class MathTests
{
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void QuaternionRotatesVectors()
	{
		Near(Vector3.right, Quaternion.Euler(0f, 90f, 0f) * Vector3.forward);
		Near(Vector3.up, Quaternion.AngleAxis(90f, Vector3.back) * Vector3.left);
		Near(new Vector3(0f, 0f, -1f), Quaternion.FromToRotation(Vector3.up, Vector3.back) * Vector3.up);
		Near(Vector3.right, Quaternion.LookRotation(Vector3.right) * Vector3.forward);
	}

	[Fact]
	public void EulerAnglesComeBack()
	{
		Near(new Vector3(30f, 45f, 60f), Quaternion.Euler(30f, 45f, 60f).eulerAngles);
		Near(new Vector3(0f, 270f, 0f), Quaternion.Euler(0f, -90f, 0f).eulerAngles);
	}

	[Fact]
	public void SlerpAndRotateTowardsGoPartWay()
	{
		Quaternion half = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0f, 90f, 0f), 0.5f);
		Near(new Vector3(0f, 45f, 0f), half.eulerAngles);
		Assert.Equal(10f, Quaternion.Angle(Quaternion.identity, Quaternion.RotateTowards(Quaternion.identity, Quaternion.Euler(0f, 0f, 90f), 10f)), 3);
	}

	[Fact]
	public void LerpsClampAndAnglesWrap()
	{
		Near(new Vector3(1f, 2f, 3f), Vector3.Lerp(Vector3.zero, new Vector3(2f, 4f, 6f), 0.5f));
		Near(new Vector3(2f, 4f, 6f), Vector3.Lerp(Vector3.zero, new Vector3(2f, 4f, 6f), 3f));
		Assert.Equal(5f, Vector3.Distance(Vector3.zero, new Vector3(3f, 4f, 0f)), 5);
		Assert.Equal(360f, Mathf.LerpAngle(350f, 10f, 0.5f), 3);
		Assert.Equal(0.25f, Mathf.InverseLerp(10f, 20f, 12.5f), 5);
	}

	[Fact]
	public void MatrixInverseUndoesTRS()
	{
		Matrix4x4 m = Matrix4x4.TRS(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f), new Vector3(2f, 2f, 2f));
		Near(new Vector3(3f, 2f, 3f), m.MultiplyPoint3x4(Vector3.forward));
		Near(new Vector3(5f, 6f, 7f), (m.inverse * m).MultiplyPoint3x4(new Vector3(5f, 6f, 7f)));
	}

	[Fact]
	public void ColorsConvert()
	{
		Color32 c = new Color(1f, 0.5f, 0f, 1f);
		Assert.Equal(new byte[] { 255, 128, 0, 255 }, new byte[] { c.r, c.g, c.b, c.a });
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Color.Lerp(Color.black, Color.white, 0.5f));
	}

	[Fact]
	public void RandomRangesAndSeed()
	{
		Random.seed = 42;
		int first = Random.Range(0, 1000);
		for (int i = 0; i < 1000; i++) {
			int n = Random.Range(0, 3);
			Assert.InRange(n, 0, 2);
			Assert.InRange(Random.Range(1f, 2f), 1f, 2f);
		}
		Random.seed = 42;
		Assert.Equal(first, Random.Range(0, 1000));
		Assert.Equal(5, Random.Range(5, 5));
	}
}
