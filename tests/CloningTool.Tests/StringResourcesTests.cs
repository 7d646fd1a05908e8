/*
 * Checks that StringResources.Get returns the title and a completion message in whichever language
 * the static Language property selects.
 */
using Xunit;

namespace CloningTool.Tests
{
    public class StringResourcesTests
    {
        [Fact]
        public void Get_AnswersInTheChosenLanguage()
        {
            // Language is static, so the finally block restores English even when an assert fails,
            // leaving other tests unaffected.
            try
            {
                StringResources.Language = StringResources.LanguageEnum.English;
                Assert.Equal("xSync Classroom Cloning Support", StringResources.Get(StringResources.RES_TITLE));
                StringResources.Language = StringResources.LanguageEnum.Japanese;
                Assert.Equal("xSync Classroom クローニングサポート", StringResources.Get(StringResources.RES_TITLE));
                Assert.Equal("初期化完了しました。", StringResources.Get(StringResources.MSG_COMPLETED));
            }
            finally
            {
                StringResources.Language = StringResources.LanguageEnum.English;
            }
        }
    }
}
