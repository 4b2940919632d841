/*
 * Checks start-up pieces without a running WPF app. It covers SingleInstance passing a second
 * instance's argument to the first, the embedded data resources, the tab keys and doc indexes of
 * ListTabModels, and how ChineseDictionary handles an Open that succeeds or throws. TabModel
 * objects are made uninitialized and the dictionary is a DispatchProxy fake, so neither needs its
 * usual setup.
 */
using SolriLix.Contracts;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace SolriLix.Tests
{
    public class StartTests
    {
        // SingleInstance

        [Fact]
        public void SingleInstance_SecondIsNotFirst_AndPassesItsArgumentToTheFirst()
        {
            var guid = Guid.NewGuid();
            var first = new SingleInstance(guid);
            string received = null;
            // The argument arrives on another thread, so the test waits up to 5000 ms; received is
            // set before Set, so it is visible once Wait returns.
            var done = new ManualResetEventSlim();
            first.ArgumentsReceived += (sender, e) => { received = e.Data; done.Set(); };
            first.ListenForArgumentsFromSuccessiveInstances();

            var second = new SingleInstance(guid);
            second.PassArgumentsToFirstInstance(@"C:\texts\lesson 1.wen");

            Assert.True(first.IsFirstInstance);
            Assert.False(second.IsFirstInstance);
            Assert.True(done.Wait(5000));
            Assert.Equal(@"C:\texts\lesson 1.wen", received);
        }

        // Embedded data, read by App at start under these names

        [Fact]
        public void EmbeddedData_IsThereUnderTheNamesAppReads()
        {
            Assembly assembly = typeof(ListTabModels).Assembly;
            foreach (string name in new[] { "hsk", "kangxi", "s", "t" })
            {
                Assert.NotNull(assembly.GetManifestResourceStream("SolriLix.data." + name + ".dat"));
            }
        }

        // ListTabModels

        [Fact]
        public void ListTabModels_KeysAreUniquePerTypeAndPathOrIndex()
        {
            var models = new ListTabModels();

            Assert.Equal(models.GetKey(ViewTypes.Parse, @"C:\a.wen"), models.GetKey(ViewTypes.Parse, @"C:\a.wen"));
            Assert.NotEqual(models.GetKey(ViewTypes.Parse, @"C:\a.wen"), models.GetKey(ViewTypes.Parse, @"C:\b.wen"));
            Assert.NotEqual(models.GetKey(ViewTypes.Parse, @"C:\a.wen"), models.GetKey(ViewTypes.EditTracks, @"C:\a.wen"));
            // The string "1" and the index 1 give different keys, so a document index and a path
            // spelling the same number are kept apart.
            Assert.NotEqual(models.GetKey(ViewTypes.Parse, "1"), models.GetKey(ViewTypes.Parse, 1));
            Assert.NotEqual(models.GetKey(ViewTypes.Parse, 1), models.GetKey(ViewTypes.Parse, 2));
        }

        [Fact]
        public void ListTabModels_IndexOfFindsAnInsertedModel_AndNextDocIndexFollowsTheHighest()
        {
            var models = new ListTabModels();
            string key = models.GetKey(ViewTypes.Parse, @"C:\a.wen");
            // With no models the next index is 1; after DocIndex 1 and 3 it is 4, one past the
            // highest rather than the count plus one.
            Assert.Equal(1, models.GetNextDocIndex());

            TabModel first = CreateModel(models.GetKey(ViewTypes.Parse, 1), 1);
            models.Items.Insert(models.GetInsertionIndex(first), first);
            TabModel second = CreateModel(key, 3);
            models.Items.Insert(models.GetInsertionIndex(second), second);

            // IndexOf gives the list position of the model with that key, here 1, and -1 when no
            // model has it.
            Assert.Equal(1, models.IndexOf(key));
            Assert.Equal(-1, models.IndexOf(models.GetKey(ViewTypes.Parse, @"C:\b.wen")));
            Assert.Equal(4, models.GetNextDocIndex());
        }

        // TabModel's field initializer reads Application.Current, which needs WPF: the model is
        // made without it.
        private static TabModel CreateModel(string key, int docIndex)
        {
            // GetUninitializedObject runs no constructor or field initializer, so every field
            // stays at its default except the two set here.
            var model = (TabModel)RuntimeHelpers.GetUninitializedObject(typeof(TabModel));
            model.Key = key;
            model.DocIndex = docIndex;
            return model;
        }

        // ChineseDictionary

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ChineseDictionary_OpensItsDictionary_AndStaysUnopenedWhenOpenThrows(bool opens)
        {
            // DispatchProxy.Create makes an IChineseDictionary whose every call goes to
            // FakeDictionary.Invoke.
            var fake = DispatchProxy.Create<IChineseDictionary, FakeDictionary>();
            ((FakeDictionary)(object)fake).Opens = opens;
            var dictionary = new ChineseDictionary("cfacil", fake);

            // A throwing Open must give false here, so ChineseDictionary catches the exception and
            // stays unopened.
            Assert.Equal(opens, dictionary.Open());
            Assert.Equal(opens, dictionary.IsOpened);
            Assert.Same(fake, dictionary.Dictionary);
        }

        public class FakeDictionary : DispatchProxy
        {
            public bool Opens;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Only Open with Opens set succeeds; every other member call throws, so the
                // wrapper must not reach past Open in this test.
                if (targetMethod.Name == "Open" && Opens)
                {
                    return true;
                }
                throw new IOException("infos.dat is missing");
            }
        }
    }
}
