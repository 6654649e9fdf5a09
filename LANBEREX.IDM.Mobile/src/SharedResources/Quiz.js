// The quiz page's script (Quiz.xaml.cs puts it into each dialog's HTML): a tap on a choice (an
// element with an id in the dialog) selects it, alone or, for a multiple choice dialog (class
// "multiple" on the body), with the others selected; every change is sent to the app. An input
// choice sends what is typed, and Enter in it.
var selected = [];

function send(eventName, data) {
    invokeCSharpAction(JSON.stringify({ eventName: eventName, data: data }));
}

function mark() {
    document.querySelectorAll('[id]').forEach(function (element) {
        element.classList.toggle('selected', selected.indexOf(element.id) >= 0);
    });
}

function prepareView(args) {
    var view = JSON.parse(args);
    document.body.classList.toggle('show-smile', view.showSmile);
}

function prepareChoices(args) {
    selected = JSON.parse(args).selectedChoices.map(function (choice) { return choice.contentId; });
    mark();
}

function noop() {
}

document.addEventListener('click', function (e) {
    var choice = e.target.closest('[id]');
    if (!choice || choice.tagName === 'INPUT') {
        return;
    }
    var at = selected.indexOf(choice.id);
    if (document.body.classList.contains('multiple')) {
        at >= 0 ? selected.splice(at, 1) : selected.push(choice.id);
    } else {
        selected = at >= 0 ? [] : [choice.id];
    }
    mark();
    send('selectionChanged', { selectedItems: selected });
});

document.addEventListener('input', function (e) {
    send('inputChanged', { id: e.target.id, value: e.target.value });
});

document.addEventListener('keyup', function (e) {
    if (e.key === 'Enter') {
        send('enterKeyTapped', {});
    }
});
