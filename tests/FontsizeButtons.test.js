// The font-size buttons' client script, on the example page as tests/run.sh serves it on PORT
// with the farm file SHAREPOINT_FARM_FILE.
const { test } = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const { JSDOM } = require('jsdom');

// Stores a trial start date so many days ago in the farm's property bag, and opens the page.
async function pageWithTrialStarted(daysAgo) {
  const farmFile = process.env.SHAREPOINT_FARM_FILE;
  const date = new Date(Date.now() - daysAgo * 86400000).toISOString();
  const farm = fs.readFileSync(farmFile, 'utf8').replace(/\s*<property [^>]*\/>/g, '');
  fs.writeFileSync(farmFile, farm.replace('</farm>', `<property key="Jaldevex_3d7c9128-7917-4086-8c2d-dedf03eebc80_Date" value="${date}" /></farm>`));
  const dom = await JSDOM.fromURL(`http://127.0.0.1:${process.env.PORT}/`, { runScripts: 'dangerously' });
  return dom.window;
}

test('with the trial on, the buttons make the text bigger, smaller and bring it back', async () => {
  const window = await pageWithTrialStarted(0);
  const body = window.document.body;
  const click = (name) => window.document.querySelector(`img[id$="_${name}image"]`).click();
  const size = () => parseFloat(body.style.fontSize) || 100;

  click('large');
  assert.ok(size() > 100);
  const bigger = size();
  click('small');
  assert.ok(size() < bigger);
  click('small');
  assert.ok(size() < 100);
  click('medium');
  assert.strictEqual(body.style.fontSize, '');
});

test('with the trial expired, the functions change nothing', async () => {
  const window = await pageWithTrialStarted(31);
  for (const name of ['increaseFontSize', 'decreaseFontSize']) {
    window[name]();
    assert.strictEqual(window.document.body.style.fontSize, '');
  }
});
