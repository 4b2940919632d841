/*
 * Factory that builds a test model and initializes it before use.
 */
namespace SolriLix.Tests
{
  public class ATestModel : TestBaseModel
  {   
    public static ATestModel Create()
    {
      ATestModel a = new ATestModel();
      a.Init();
      return a;
    }
  }
}
